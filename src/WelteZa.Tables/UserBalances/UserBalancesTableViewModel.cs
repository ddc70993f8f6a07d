using WelteZa.Connectors.Common;

namespace WelteZa.Tables.UserBalances
{
    /// <summary>
    /// The user's balances of every connection, one row per asset of each market.
    /// </summary>
    public class UserBalancesTableViewModel : TableViewModel<BalanceKey, UserBalanceItem>
    {
        private bool isShowOnlyPositive;

        public UserBalancesTableViewModel()
        {
            SubscribeConnectors(connector => new[] { connector.SubscribeUserBalances(balance => Put(balance.Key, new UserBalanceItem(balance))) });
        }

        /// <summary>
        /// Hides the assets that the user holds none of.
        /// </summary>
        public bool IsShowOnlyPositive
        {
            get => isShowOnlyPositive;
            set => SetProperty(ref isShowOnlyPositive, value, Refresh);
        }

        protected override bool IsShown(UserBalanceItem item) => !IsShowOnlyPositive || item.Total > 0;
    }

    /// <summary>
    /// One balance as reported.
    /// </summary>
    public sealed class UserBalanceItem
    {
        public UserBalanceItem(IUserBalance balance)
        {
            Connection = balance.Key.ConnectionKey.Id;
            Exchange = balance.Key.MarketKey.Exchange;
            Asset = balance.Key.Asset;
            Free = balance.Free;
            Locked = balance.Locked;
        }

        public string Connection { get; }

        public ExchangeType Exchange { get; }

        public string Asset { get; }

        public decimal Free { get; }

        public decimal Locked { get; }

        public decimal Total => Free + Locked;
    }
}
