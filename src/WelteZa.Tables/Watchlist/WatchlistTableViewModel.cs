/*
 * Keeps a list of watched instruments, one WatchlistItemViewModel per row, and the commands that
 * add, remove and open them. Rows come from the InstrumentsWindowCommand picker or from
 * AddInstrument(s), and each row overrides Subscribe to follow the order book and trades of its
 * key. Removing a row or disposing the table disposes the rows, and InstrumentsToSave returns the
 * keys in list order.
 */
using System.Windows.Input;

using WelteZa.Common;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager.WPF;
using WelteZa.UI.Kit;

namespace WelteZa.Tables.Watchlist
{
    /// <summary>
    /// Instruments the user watches, each with its last trade price and best bid and ask.
    /// </summary>
    public class WatchlistTableViewModel : ExNotifyBase
    {
        private string dataGridSettings = string.Empty;
        private Action<IInstrumentKey>? openHandler;

        public WatchlistTableViewModel()
        {
            // No items are added to this picker, so it shows only the instrument list and the
            // handler's list of models is discarded.
            AddCommand = new InstrumentsWindowCommand((key, _) => AddInstrument(key));
            RemoveCommand = new DelegateCommand<WatchlistItemViewModel>(RemoveItem, item => item != null);
            // Does nothing while no open handler has been set.
            OpenCommand = new DelegateCommand<WatchlistItemViewModel>(item => openHandler?.Invoke(item.InstrumentKey), item => item != null);
        }

        public ExObservableList<WatchlistItemViewModel> Items { get; } = new ExObservableList<WatchlistItemViewModel>();

        public string DataGridSettings
        {
            get => dataGridSettings;
            set => SetProperty(ref dataGridSettings, value);
        }

        /// <summary>
        /// Picks an instrument to add.
        /// </summary>
        public ICommand AddCommand { get; }

        public ICommand RemoveCommand { get; }

        /// <summary>
        /// Opens the instrument of the row given as parameter with the handler set.
        /// </summary>
        public ICommand OpenCommand { get; }

        public void SetOpenHandler(Action<IInstrumentKey> handler) => openHandler = handler;

        /// <summary>
        /// Keys are not checked for duplicates, so the same key added twice gives two rows.
        /// </summary>
        public void AddInstrument(IInstrumentKey instrumentKey)
        {
            var item = new WatchlistItemViewModel();
            item.SetInstrumentKey(instrumentKey);
            Items.Add(item);
        }

        public void AddInstruments(IEnumerable<IInstrumentKey> instruments)
        {
            foreach (var instrumentKey in instruments)
            {
                AddInstrument(instrumentKey);
            }
        }

        /// <summary>
        /// Copied into a list, so the result does not follow later changes to Items.
        /// </summary>
        public IEnumerable<IInstrumentKey> InstrumentsToSave() => Items.Select(x => x.InstrumentKey).ToList();

        public override void Dispose()
        {
            foreach (var item in Items)
            {
                item.Dispose();
            }

            base.Dispose();
        }

        private void RemoveItem(WatchlistItemViewModel item)
        {
            Items.Remove(item);
            // The removed row is disposed here once; a later Dispose of the table reaches only the
            // rows still in Items.
            item.Dispose();
        }
    }

    /// <summary>
    /// One watched instrument.
    /// </summary>
    public class WatchlistItemViewModel : InstrumentViewModel
    {
        private decimal lastPrice;
        private decimal bestBid;
        private decimal bestAsk;

        public string Symbol => InstrumentKey.Symbol;

        public ExchangeType Exchange => InstrumentKey.MarketKey.Exchange;

        public decimal LastPrice
        {
            get => lastPrice;
            private set => SetProperty(ref lastPrice, value);
        }

        public decimal BestBid
        {
            get => bestBid;
            private set => SetProperty(ref bestBid, value);
        }

        public decimal BestAsk
        {
            get => bestAsk;
            private set => SetProperty(ref bestAsk, value);
        }

        /// <summary>
        /// The trades subscription is attached to the order book subscription's token, and that one
        /// object is returned for the base to dispose. Bid and ask come from each side's best
        /// level, and every update goes through Dispatch.
        /// </summary>
        protected override IDisposable Subscribe() => Consumer.SubscribeOrderBook(book => Dispatch(() =>
        {
            BestBid = book.Bids.BestLevel.Price;
            BestAsk = book.Asks.BestLevel.Price;
        })).ToToken(false).Attach(Consumer.SubscribeAggTrades(tick => Dispatch(() => LastPrice = tick.Price)));
    }
}
