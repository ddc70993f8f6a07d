/*
 * Tracks one current instrument and routes market data subscriptions to the connector of that
 * instrument's connection. SetInstrumentKey ends the subscription made by SubscribeAction, stores
 * the new key, runs the ChangedInstrument handlers and then calls SubscribeAction again. The
 * Subscribe methods that SubscribeAction calls read InstrumentKey and look up the connector
 * through ConnectorsManager on each call.
 */
using WelteZa.Common;
using WelteZa.Connectors.Common;

namespace WelteZa.Connectors.Manager
{
	/// <summary>
	/// Market data of the current instrument. On each instrument change the subscriptions made by
	/// SubscribeAction are dropped, the ChangedInstrument handlers run, and SubscribeAction runs
	/// again for the new instrument.
	/// </summary>
	public class InstrumentConsumer : IDisposable
	{
		private readonly DisposableAction<IInstrumentKey> instrumentChanged = new DisposableAction<IInstrumentKey>();
		private IDisposable? subscription;

		public IInstrumentKey InstrumentKey { get; private set; } = null!;

		public Func<IDisposable>? SubscribeAction { get; set; }

		/// <summary>
		/// Looked up on each access from the key's connection; it is null until SetInstrumentKey
		/// has run, and then each connector-based Subscribe method returns Empty().
		/// </summary>
		private IMarketConnector? Connector => InstrumentKey == null ? null : ConnectorsManager.GetConnector(InstrumentKey.ConnectionKey);

		public IDisposable ChangedInstrument(Action<IInstrumentKey> handler) => instrumentChanged.Attach(handler);

		public void SetInstrumentKey(IInstrumentKey key)
		{
			ArgumentNullException.ThrowIfNull(key);
			subscription?.Dispose();
			subscription = null;
			// The key must be stored before SubscribeAction runs, because the Subscribe methods it
			// calls read InstrumentKey and Connector. The handlers run first, so they can reset
			// state before the new subscription exists.
			InstrumentKey = key;
			instrumentChanged.Invoke(key);
			subscription = SubscribeAction?.Invoke();
		}

		public IDisposable SubscribeOrderBook(Action<IOrderBook> handler) => Connector?.SubscribeOrderBook(InstrumentKey, handler) ?? Empty();

		public IDisposable SubscribeAggTrades(Action<ITick> handler) => Connector?.SubscribeAggTrades(InstrumentKey, handler) ?? Empty();

		public IDisposable SubscribeMarkPrice(Action<IMarkPrice> handler) => Connector?.SubscribeMarkPrice(InstrumentKey, handler) ?? Empty();

		public IDisposable SubscribeUserLeverage(Action<IUserLeverage> handler) => Connector?.SubscribeUserLeverage(handler) ?? Empty();

		public IDisposable SubscribeAllUserBalances(Action<IUserBalance> handler) => Connector?.SubscribeUserBalances(handler) ?? Empty();

		public IDisposable SubscribeAllUserPositions(Action<IUserPosition> handler) => Connector?.SubscribeUserPositions(handler) ?? Empty();

		public IDisposable SubscribeAllMessages(Action<CommonServiceMessage> handler) => ConnectorsManager.SubscribeAllMessages(handler);

		/// <summary>
		/// Ends only the current subscription; handlers attached through ChangedInstrument stay
		/// attached.
		/// </summary>
		public virtual void Dispose()
		{
			subscription?.Dispose();
			subscription = null;
		}

		private static IDisposable Empty() => new DisposableToken(false);
	}
}
