/*
 * Defines the market data model shared by the connectors: instrument specifications, order book
 * snapshots, trades, mark prices and best bid and ask. Mutable sources derive from
 * ChangedNotifier, whose Changed returns a disposable subscription and whose RaiseChanged passes
 * the object itself to every handler. OrderBook sorts each side on construction and can build
 * coarser copies of itself through Aggregate.
 */
using WelteZa.Common;

namespace WelteZa.Connectors.Common
{
	/// <summary>
	/// Which of the instrument's assets its balances are kept in.
	/// </summary>
	public enum SecurityBalanceMode
	{
		BaseActive,
		QuoteActive,
		Both
	}

	public enum OrderBookSide
	{
		None,
		Ask,
		Bid
	}

	/// <summary>
	/// Base of the market objects that tell their subscribers when they change.
	/// </summary>
	public abstract class ChangedNotifier<T> where T : class
	{
		private readonly DisposableAction<T> changed = new DisposableAction<T>();

		public IDisposable Changed(Action<T> handler, bool invokeNow = false)
		{
			var token = changed.Attach(handler);
			// invokeNow hands the current state to the new subscriber once, after the handler is
			// attached; the cast succeeds only for a subclass that implements T, as Security and
			// BookTicker do.
			if(invokeNow)
				handler((T)(object)this);
			return token;
		}

		public void RaiseChanged() => changed.Invoke((T)(object)this);
	}

	public interface ISecurity
	{
		IInstrumentKey Key { get; }
		InclusiveRange Price { get; }
		InclusiveRange Quantity { get; }
		decimal ContractSize { get; }
		decimal MinNotional { get; }
		decimal MakerCommissionRate { get; }
		decimal TakerCommissionRate { get; }
		string BaseActive { get; }
		string QuoteActive { get; }
		SecurityBalanceMode BalanceSource { get; }
		IDisposable Changed(Action<ISecurity> handler, bool invokeNow = false);
	}

	public class Security : ChangedNotifier<ISecurity>, ISecurity
	{
		public required IInstrumentKey Key { get; init; }
		public required InclusiveRange Price { get; init; }
		public required InclusiveRange Quantity { get; init; }
		/// <summary>
		/// Defaults to 1 unless set in the initializer.
		/// </summary>
		public decimal ContractSize { get; init; } = 1;
		public decimal MinNotional { get; init; }
		public decimal MakerCommissionRate { get; init; }
		public decimal TakerCommissionRate { get; init; }
		public required string BaseActive { get; init; }
		public required string QuoteActive { get; init; }
		public SecurityBalanceMode BalanceSource { get; init; }
	}

	public interface IOrderBookLevel
	{
		decimal Price { get; }
		decimal Volume { get; }
	}

	public sealed record OrderBookLevel(decimal Price, decimal Volume) : IOrderBookLevel;

	/// <summary>
	/// One side of a book snapshot, best level first.
	/// </summary>
	public sealed class OrderBookSideLevels
	{
		private readonly Dictionary<decimal, IOrderBookLevel> levels = new Dictionary<decimal, IOrderBookLevel>();

		public OrderBookSideLevels(IEnumerable<IOrderBookLevel> levels, bool isAsk)
		{
			// Asks run from lowest to highest price and bids from highest to lowest, so index 0 is
			// the best level on either side.
			Levels = (isAsk ? levels.OrderBy(x => x.Price) : levels.OrderByDescending(x => x.Price)).ToList();
			// A repeated price keeps both levels in Levels and in Total, but the lookup map keeps
			// only the later one in sorted order.
			foreach(var level in Levels)
				this.levels[level.Price] = level;
			Total = Levels.Sum(x => x.Volume);
		}

		public IReadOnlyList<IOrderBookLevel> Levels { get; }

		public decimal Total { get; }

		/// <summary>
		/// An empty side reports a level of price 0 and volume 0 instead of throwing.
		/// </summary>
		public IOrderBookLevel BestLevel => Levels.Count > 0 ? Levels[0] : new OrderBookLevel(0, 0);

		public bool TryGetValue(decimal price, out IOrderBookLevel level) => levels.TryGetValue(price, out level!);
	}

	public interface IOrderBook
	{
		OrderBookSideLevels Asks { get; }
		OrderBookSideLevels Bids { get; }
		decimal TotalAsks { get; }
		decimal TotalBids { get; }
		decimal MidPrice { get; }
		InclusiveRange PriceRange { get; }
		IOrderBook Aggregate(int multiplicator);
	}

	public sealed class OrderBook : IOrderBook
	{
		private readonly decimal step;

		public OrderBook(IInstrumentKey key, decimal step, IEnumerable<IOrderBookLevel> asks, IEnumerable<IOrderBookLevel> bids)
		{
			Key = key;
			this.step = step;
			Asks = new OrderBookSideLevels(asks, true);
			Bids = new OrderBookSideLevels(bids, false);
			// DefaultIfEmpty keeps Min and Max from throwing on an empty book, which then gets the
			// range 0 to 0.
			var all = Asks.Levels.Concat(Bids.Levels).Select(x => x.Price).DefaultIfEmpty(0).ToList();
			PriceRange = new InclusiveRange(all.Min(), all.Max(), step);
		}

		public IInstrumentKey Key { get; }
		public OrderBookSideLevels Asks { get; }
		public OrderBookSideLevels Bids { get; }
		public decimal TotalAsks => Asks.Total;
		public decimal TotalBids => Bids.Total;
		/// <summary>
		/// With one side empty its price counts as 0, e.g. a best ask of 101 and no bids give 50.5.
		/// </summary>
		public decimal MidPrice => (Asks.BestLevel.Price + Bids.BestLevel.Price) / 2;
		public InclusiveRange PriceRange { get; }

		/// <summary>
		/// Groups the levels into steps of multiplicator price steps: asks round up, bids down.
		/// </summary>
		public IOrderBook Aggregate(int multiplicator)
		{
			// A multiplicator of 1 or less returns this same book, not a copy.
			if(multiplicator <= 1)
				return this;
			// Example: a step of 0.1 and multiplicator 5 give 0.5; an ask at 100.3 goes to 100.5
			// and a bid at 100.3 to 100.0, so each side rounds away from the spread.
			var aggStep = step * multiplicator;
			IEnumerable<IOrderBookLevel> Group(OrderBookSideLevels side, Func<decimal, decimal> round) =>
				side.Levels.GroupBy(x => round(x.Price / aggStep) * aggStep).Select(g => new OrderBookLevel(g.Key, g.Sum(x => x.Volume)));
			// The result is itself an OrderBook at the coarser step, so its PriceRange uses
			// aggStep and it can be aggregated again.
			return new OrderBook(Key, aggStep, Group(Asks, Math.Ceiling), Group(Bids, Math.Floor));
		}
	}

	public interface ITick
	{
		long EventTime { get; }
		decimal Price { get; }
		decimal Quantity { get; }
		OrderSide BuySell { get; }
	}

	public sealed record Tick(IInstrumentKey Key, long EventTime, decimal Price, decimal Quantity, OrderSide BuySell) : ITick;

	public interface IMarkPrice
	{
		decimal Price { get; }
	}

	public sealed record MarkPrice(IInstrumentKey Key, decimal Price) : IMarkPrice;

	public interface IBookTicker
	{
		IInstrumentKey Key { get; }
		decimal BestAskPrice { get; }
		decimal BestBidPrice { get; }
		IDisposable Changed(Action<IBookTicker> handler, bool invokeNow = false);
	}

	public class BookTicker : ChangedNotifier<IBookTicker>, IBookTicker
	{
		public BookTicker(IInstrumentKey key) => Key = key;

		public IInstrumentKey Key { get; }
		public decimal BestAskPrice { get; set; }
		public decimal BestBidPrice { get; set; }
	}
}
