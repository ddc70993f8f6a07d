using WelteZa.Connectors.Common;

namespace WelteZa.Tables.UserDeals
{
    /// <summary>
    /// The user's deals of every connection: each order that has been executed, at its executed
    /// price and quantity with the commission paid.
    /// </summary>
    public class UserDealsTableViewModel : TableViewModel<OrderKey, UserDealItem>
    {
        public UserDealsTableViewModel()
        {
            SubscribeConnectors(connector => SubscribeOrders(connector, order => Put(order.Key, new UserDealItem(order))));
        }

        protected override bool IsShown(UserDealItem item) => item.Quantity > 0;
    }

    /// <summary>
    /// One executed order.
    /// </summary>
    public sealed class UserDealItem
    {
        public UserDealItem(IUserOrder order)
        {
            Key = order.Key;
            Side = order.Side;
            Price = order.ExecutedPrice;
            Quantity = order.ExecutedQuantity;
            Commission = order.Commission;
        }

        public OrderKey Key { get; }

        public string Symbol => Key.InstrumentKey.Symbol;

        public ExchangeType Exchange => Key.InstrumentKey.MarketKey.Exchange;

        public OrderSide Side { get; }

        public decimal Price { get; }

        public decimal Quantity { get; }

        public decimal Commission { get; }
    }
}
