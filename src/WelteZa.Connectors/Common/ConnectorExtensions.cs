using WelteZa.Connectors.Manager;

namespace WelteZa.Connectors.Common
{
	/// <summary>
	/// Helpers on keys, tickers and orders; each reaches the instrument's connector through the
	/// connectors manager.
	/// </summary>
	public static class ConnectorExtensions
	{
		public static OrderSide Inverse(this OrderSide side) => side == OrderSide.Buy ? OrderSide.Sell : OrderSide.Buy;

		public static IMarketConnector? GetConnector(this IInstrumentKey key) => ConnectorsManager.GetConnector(key.ConnectionKey);

		private static IMarketConnector Connector(IInstrumentKey key) => key.GetConnector() ?? throw new KeyNotFoundException($"No connector for {key}");

		public static IBookTicker GetBookTicker(this IInstrumentKey key) => Connector(key).GetBookTicker(key);

		public static IUserPosition GetUserPosition(this IInstrumentKey key) => Connector(key).GetUserPosition(key);

		/// <summary>
		/// The balance of the asset that the instrument's orders are paid in.
		/// </summary>
		public static IUserBalance GetUserBalance(this IInstrumentKey key) => Connector(key).GetUserBalance(key);

		public static IUserOrders GetUserOrders(this IInstrumentKey key) => Connector(key).GetUserOrders(key);

		public static decimal GetCommissionRate(this IInstrumentKey key) => key.GetSecurity().MakerCommissionRate;

		/// <summary>
		/// The smallest lot at the price: the exchange minimum, or the minimum notional in lots
		/// rounded up to the quantity step.
		/// </summary>
		public static decimal GetMinLot(this ISecurity security, decimal price)
		{
			var step = security.Quantity.Increment;
			var byNotional = price > 0 && step > 0 ? Math.Ceiling(security.MinNotional / price / step) * step : 0;
			return Math.Max(security.Quantity.Minimum, byNotional);
		}

		/// <summary>
		/// A passive limit price the given number of price steps inside the spread from the other
		/// side's best price.
		/// </summary>
		public static decimal GetOrderLimitPrice(this IBookTicker ticker, OrderSide side, decimal steps)
		{
			var increment = ticker.Key.GetSecurity().Price.Increment;
			return side == OrderSide.Buy ? ticker.BestAskPrice - steps * increment : ticker.BestBidPrice + steps * increment;
		}

		/// <summary>
		/// Ask at or above the best ask, Bid at or below the best bid, None between them.
		/// </summary>
		public static OrderBookSide GetOrderBookSide(this IBookTicker ticker, decimal price)
			=> price >= ticker.BestAskPrice ? OrderBookSide.Ask : price <= ticker.BestBidPrice ? OrderBookSide.Bid : OrderBookSide.None;

		public static ExchangeOrder OrderCreateLimit(this IInstrumentKey key, OrderSide side, decimal price, decimal quantity, string? clientOrderId)
			=> new ExchangeOrder(key, side) { Type = OrderType.Limit, Price = price, Quantity = quantity, ClientOrderId = clientOrderId };

		public static void OrderInit(this IExchangeOrder order) => Connector(order.Instrument).PlaceOrder(order);

		public static void OrdersInit(this IEnumerable<IExchangeOrder> orders)
		{
			foreach(var order in orders)
				order.OrderInit();
		}

		public static void OrderClose(this IUserOrder order) => Connector(order.Key.InstrumentKey).CancelOrder(order);

		public static void OrdersClose(this IEnumerable<IUserOrder> orders)
		{
			foreach(var order in orders.ToList())
				order.OrderClose();
		}

		public static UserOrdersBucket GetBucket(this IUserOrders orders, Func<IUserOrder, bool> predicate)
			=> new UserOrdersBucket(orders.Orders.Where(predicate));

		public static bool IsOrderActive(this IUserOrder order) => order.Status is OrderStatus.New or OrderStatus.PartiallyFilled;

		public static bool IsOrderCanceled(this IUserOrder order) => order.Status is OrderStatus.Canceled or OrderStatus.Expired or OrderStatus.Rejected;

		public static bool IsOrderFullFilled(this IUserOrder order) => order.Status == OrderStatus.Filled;

		public static bool IsOrderStrategy(this IUserOrder order, string? strategyId) => strategyId != null && order.ClientOrderId == strategyId;
	}

	/// <summary>
	/// A snapshot of some of the user's orders.
	/// </summary>
	public sealed class UserOrdersBucket : List<IUserOrder>, IDisposable
	{
		public UserOrdersBucket(IEnumerable<IUserOrder> orders) : base(orders)
		{
		}

		public void Dispose() => Clear();
	}
}
