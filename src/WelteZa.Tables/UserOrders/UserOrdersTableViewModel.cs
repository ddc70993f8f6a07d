/*
 * Fills a table with the user's orders from every connector. Each order report becomes a new
 * UserOrderItem, stored with Put under its OrderKey. IsShown filters the rows while IsOnlyActive
 * is set, and changing that flag hands Refresh to SetProperty so the filter is applied again.
 */
using WelteZa.Connectors.Common;

namespace WelteZa.Tables.UserOrders
{
    /// <summary>
    /// The user's orders of every connection, each row following its order's status.
    /// </summary>
    public class UserOrdersTableViewModel : TableViewModel<OrderKey, UserOrderItem>
    {
        private bool isOnlyActive;

        public UserOrdersTableViewModel()
        {
            SubscribeConnectors(connector => SubscribeOrders(connector, order => Put(order.Key, new UserOrderItem(order))));
        }

        /// <summary>
        /// Hides the orders that are filled, canceled, expired or rejected.
        /// </summary>
        public bool IsOnlyActive
        {
            get => isOnlyActive;
            set => SetProperty(ref isOnlyActive, value, Refresh);
        }

        /// <summary>
        /// With the flag off every row is shown; with it on, only rows whose order was active when
        /// it was reported are shown.
        /// </summary>
        protected override bool IsShown(UserOrderItem item) => !IsOnlyActive || item.IsActive;
    }

    /// <summary>
    /// One order as reported.
    /// </summary>
    public sealed class UserOrderItem
    {
        public UserOrderItem(IUserOrder order)
        {
            // Copies the order's values once, IsActive included, so a later change to the order
            // needs a new item.
            Key = order.Key;
            Side = order.Side;
            Type = order.Type;
            Status = order.Status;
            Price = order.Price;
            TriggerPrice = order.TriggerPrice;
            Quantity = order.Quantity;
            ExecutedQuantity = order.ExecutedQuantity;
            IsActive = order.IsOrderActive();
        }

        public OrderKey Key { get; }

        /// <summary>
        /// Symbol and Exchange are read through the key on each access rather than copied.
        /// </summary>
        public string Symbol => Key.InstrumentKey.Symbol;

        public ExchangeType Exchange => Key.InstrumentKey.MarketKey.Exchange;

        public OrderSide Side { get; }

        public OrderType Type { get; }

        public OrderStatus Status { get; }

        public decimal Price { get; }

        public decimal TriggerPrice { get; }

        public decimal Quantity { get; }

        public decimal ExecutedQuantity { get; }

        public bool IsActive { get; }
    }
}
