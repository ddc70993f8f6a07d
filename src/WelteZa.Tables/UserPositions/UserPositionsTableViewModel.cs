using System.Windows.Input;

using WelteZa.Connectors.Common;
using WelteZa.UI.Kit;

namespace WelteZa.Tables.UserPositions
{
    /// <summary>
    /// The user's open positions of every connection; a closed position leaves the table.
    /// </summary>
    public class UserPositionsTableViewModel : TableViewModel<IInstrumentKey, UserPositionItem>
    {
        private Action<IInstrumentKey>? openHandler;

        public UserPositionsTableViewModel()
        {
            OpenCommand = new DelegateCommand<UserPositionItem>(item => openHandler?.Invoke(item.Key), item => item != null);
            SubscribeConnectors(connector => new[] { connector.SubscribeUserPositions(position => Put(position.Key, new UserPositionItem(position))) });
        }

        /// <summary>
        /// Opens the instrument of the row given as parameter with the handler set.
        /// </summary>
        public ICommand OpenCommand { get; }

        public void SetOpenHandler(Action<IInstrumentKey> handler) => openHandler = handler;

        protected override bool IsShown(UserPositionItem item) => item.Amount != 0;
    }

    /// <summary>
    /// One position as reported, its PnL at the last price.
    /// </summary>
    public sealed class UserPositionItem
    {
        public UserPositionItem(IUserPosition position)
        {
            Key = position.Key;
            Amount = position.Amount;
            EntryPrice = position.EntryPrice;
            Direction = position.Direction;
            Pnl = position.Pnl;
            PnlROE = position.PnlROE;
        }

        public IInstrumentKey Key { get; }

        public string Symbol => Key.Symbol;

        public ExchangeType Exchange => Key.MarketKey.Exchange;

        public decimal Amount { get; }

        public decimal EntryPrice { get; }

        public PositionSide Direction { get; }

        public decimal Pnl { get; }

        public decimal PnlROE { get; }
    }
}
