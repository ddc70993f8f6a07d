using WelteZa.Connectors.Manager;

namespace WelteZa.Connectors.Common
{
	public enum OrderSide
	{
		Buy,
		Sell
	}

	public enum OrderType
	{
		Limit,
		Market,
		StopMarket,
		StopLimit,
		TakeProfit,
		StopLoss
	}

	public enum OrderStatus
	{
		OnActivation,
		New,
		PartiallyFilled,
		Filled,
		OnClosing,
		Canceled,
		Expired,
		Rejected,
		Triggered
	}

	public enum PositionSide
	{
		None,
		Long,
		Short
	}

	/// <summary>
	/// A message of a connector: Code 0 informs, another code warns, an exception is an error.
	/// DataObject is what it is about (the connector, a user order or a refused order request).
	/// </summary>
	public class CommonServiceMessage
	{
		public long Code { get; init; }
		public string Message { get; init; } = string.Empty;
		public Exception? InnerException { get; init; }
		public object? DataObject { get; init; }
	}

	public interface IUserBalance
	{
		BalanceKey Key { get; }
		decimal Free { get; }
		decimal Locked { get; }
	}

	public class UserBalance : IUserBalance
	{
		public UserBalance(BalanceKey key) => Key = key;

		public BalanceKey Key { get; }
		public decimal Free { get; set; }
		public decimal Locked { get; set; }
	}

	public interface IUserLeverage
	{
		IInstrumentKey Key { get; }
		decimal LongLeverage { get; }
	}

	public sealed record UserLeverage(IInstrumentKey Key, decimal LongLeverage, decimal ShortLeverage) : IUserLeverage;

	public interface IUserPosition
	{
		IInstrumentKey Key { get; }
		decimal Amount { get; }
		decimal EntryPrice { get; }
		PositionSide Direction { get; }
		decimal Pnl { get; }
		decimal PnlNet { get; }
		decimal PnlROE { get; }
		void CalculatePnl();
		void ClosePosition();
		IDisposable Changed(Action<IUserPosition> handler, bool invokeNow = false);
	}

	/// <summary>
	/// An open position: Amount is signed (negative is short), in contracts for coin-margined
	/// markets. CalculatePnl values it at CurrentPrice.
	/// </summary>
	public class UserPosition : ChangedNotifier<IUserPosition>, IUserPosition
	{
		public UserPosition(IInstrumentKey key, decimal contractSize = 1)
		{
			Key = key;
			ContractSize = contractSize;
		}

		public IInstrumentKey Key { get; }
		public decimal ContractSize { get; }
		public decimal Amount { get; set; }
		public decimal EntryPrice { get; set; }
		public decimal Leverage { get; set; } = 1;
		public decimal CurrentPrice { get; set; }
		public PositionSide Direction => Amount > 0 ? PositionSide.Long : Amount < 0 ? PositionSide.Short : PositionSide.None;

		/// <summary>
		/// In the quote asset, or in the base asset for coin-margined contracts.
		/// </summary>
		public decimal Pnl { get; private set; }

		/// <summary>
		/// Pnl in percent of the position's value at entry.
		/// </summary>
		public decimal PnlNet { get; private set; }

		/// <summary>
		/// Pnl in percent of the margin, the entry value divided by leverage.
		/// </summary>
		public decimal PnlROE { get; private set; }

		public void CalculatePnl()
		{
			if(Amount == 0 || EntryPrice == 0 || CurrentPrice == 0)
			{
				Pnl = PnlNet = PnlROE = 0;
				return;
			}

			decimal value;
			if(Key.MarketKey.Exchange == ExchangeType.CoinMSmartX)
			{
				value = Math.Abs(Amount) * ContractSize / EntryPrice;
				Pnl = Amount * ContractSize * (1 / EntryPrice - 1 / CurrentPrice);
			}
			else
			{
				value = Math.Abs(Amount) * EntryPrice;
				Pnl = Amount * (CurrentPrice - EntryPrice);
			}

			PnlNet = Pnl * 100 / value;
			PnlROE = PnlNet * (Leverage < 1 ? 1 : Leverage);
		}

		public void ClosePosition() => ConnectorsManager.GetConnector(Key.ConnectionKey)?.ClosePosition(Key);
	}

	public interface IExchangeOrder
	{
		IInstrumentKey Instrument { get; }
		OrderSide Side { get; }
		OrderType Type { get; }
		decimal Price { get; }
		decimal TriggerPrice { get; }
		decimal Quantity { get; }
		string? ClientOrderId { get; }
	}

	/// <summary>
	/// An order request, sent with OrderInit.
	/// </summary>
	public class ExchangeOrder : IExchangeOrder
	{
		public ExchangeOrder(IInstrumentKey instrument, OrderSide side)
		{
			Instrument = instrument;
			Side = side;
		}

		public IInstrumentKey Instrument { get; }
		public OrderSide Side { get; }
		public OrderType Type { get; set; } = OrderType.Limit;
		public decimal Price { get; set; }
		public decimal TriggerPrice { get; set; }
		public decimal Quantity { get; set; }
		public OrderBookSide BookSide { get; set; }
		public string? ClientOrderId { get; set; }
	}

	public interface IUserOrder
	{
		OrderKey Key { get; }
		OrderSide Side { get; }
		OrderType Type { get; }
		OrderStatus Status { get; }
		decimal Price { get; }
		decimal TriggerPrice { get; }
		decimal Quantity { get; }
		decimal ExecutedQuantity { get; }
		decimal ExecutedPrice { get; }
		decimal Commission { get; }

		/// <summary>
		/// The PnL that the order's fills realized by reducing the position.
		/// </summary>
		decimal Pnl { get; }
		string? ClientOrderId { get; }
	}

	public class UserOrder : IUserOrder
	{
		public UserOrder(OrderKey key, IExchangeOrder request)
		{
			Key = key;
			Side = request.Side;
			Type = request.Type;
			Price = request.Price;
			TriggerPrice = request.TriggerPrice;
			Quantity = request.Quantity;
			ClientOrderId = request.ClientOrderId;
		}

		public OrderKey Key { get; }
		public OrderSide Side { get; }
		public OrderType Type { get; set; }
		public OrderStatus Status { get; set; } = OrderStatus.OnActivation;
		public decimal Price { get; set; }
		public decimal TriggerPrice { get; }
		public decimal Quantity { get; }
		public decimal ExecutedQuantity { get; set; }
		public decimal ExecutedPrice { get; set; }
		public decimal Commission { get; set; }
		public decimal Pnl { get; set; }
		public string? ClientOrderId { get; }

		/// <summary>
		/// True once a stop, take-profit or stop-loss order has been set off by the price.
		/// </summary>
		public bool IsTriggered { get; set; }
	}

	/// <summary>
	/// The user's orders of one instrument; Changed tells each order's change.
	/// </summary>
	public interface IUserOrders
	{
		IReadOnlyList<IUserOrder> Orders { get; }
		IDisposable Changed(Action<IUserOrder> handler);
	}
}
