using WelteZa.Common.Services;

namespace WelteZa.Connectors.Common
{
	/// <summary>
	/// One connection to the exchange: its state, instruments, market data, the user's account and
	/// orders. Handlers may be called on any thread.
	/// </summary>
	public interface IMarketConnector : ICommonService
	{
		IConnectionKey Key { get; }

		/// <summary>
		/// True while the account (private) data is authorized.
		/// </summary>
		bool IsPrivate { get; }

		IReadOnlyList<ISecurity> Securities { get; }

		ISecurity? GetSecurity(IInstrumentKey key);
		IBookTicker GetBookTicker(IInstrumentKey key);
		IUserPosition GetUserPosition(IInstrumentKey key);
		IUserBalance GetUserBalance(IInstrumentKey key);
		IUserOrders GetUserOrders(IInstrumentKey key);

		void Connect();
		void Disconnect();

		IDisposable SubscribeState(Action<IMarketConnector> handler);
		IDisposable SubscribeMessages(Action<CommonServiceMessage> handler);
		IDisposable SubscribeOrderBook(IInstrumentKey key, Action<IOrderBook> handler);
		IDisposable SubscribeAggTrades(IInstrumentKey key, Action<ITick> handler);
		IDisposable SubscribeMarkPrice(IInstrumentKey key, Action<IMarkPrice> handler);
		IDisposable SubscribeUserLeverage(Action<IUserLeverage> handler);
		IDisposable SubscribeUserBalances(Action<IUserBalance> handler);
		IDisposable SubscribeUserPositions(Action<IUserPosition> handler);

		void PlaceOrder(IExchangeOrder order);
		void CancelOrder(IUserOrder order);
		void ClosePosition(IInstrumentKey key);
	}
}
