/*
 * Tracks live market data for the current instrument and publishes the maximum lot, minimum lot
 * and leverage to subscribers. On an instrument change it caches the security, price step and
 * contract size, and records which balances (base, quote or both) count as deposit. Subscribe
 * joins the balance, leverage, order book and mark price feeds in one disposable. Each handler
 * writes into the shared LotMarketData and then recomputes the range through LotRangeCalc. The
 * minimum lot is republished only on order book updates; the maximum is republished on every feed.
 */
using WelteZa.Common;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager;
using System;

namespace WelteZa.Components.PnlWidget
{
	/// <summary>
	/// Сервис контроля лота и расчета Range
	/// Обновляет MaxLot, MinLot и Leverage
	/// </summary>
	internal class LotRangeService : InstrumentConsumer
	{
		private readonly LotMarketData marketData = new LotMarketData();
		private ISecurity? security;
		private bool isBaseActiveEnabled;
		private bool isQuoteActiveEnabled;
		private decimal priceStep;

		private readonly DisposableAction<MaxLot> actionMaxLotChanged = new DisposableAction<MaxLot>();
		private readonly DisposableAction<decimal> actionLeverageChanged = new DisposableAction<decimal>();
		private readonly DisposableAction<decimal> actionMinLotChanged = new DisposableAction<decimal>();

		/// <summary>
		/// Holds the instrument-change subscription made in the constructor; Dispose releases it
		/// after the base class.
		/// </summary>
		private readonly DisposableToken subscriptions = new DisposableToken(false);

		#region Constructors

		public LotRangeService()
		{
			subscriptions.Attach(ChangedInstrument(InstrumentHanlder));
			SubscribeAction = Subscribe;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Exposes the same instance the handlers update, so holders see live values.
		/// </summary>
		internal LotMarketData MarketData => marketData;

		#endregion

		#region Public Methods

		public IDisposable SubscribeMaxLotChanged(Action<MaxLot> callback)
		{
			return actionMaxLotChanged.Attach(callback);
		}

		public IDisposable SubscribeLeverageChanged(Action<decimal> callback)
		{
			return actionLeverageChanged.Attach(callback);
		}

		public IDisposable SubscribeMinLotChanged(Action<decimal> callback)
		{
			return actionMinLotChanged.Attach(callback);
		}

		public override void Dispose()
		{
			base.Dispose();

			subscriptions.Dispose();
		}

		#endregion

		#region Private Methods

		private void InstrumentHanlder(IInstrumentKey key)
		{
			security = key.GetSecurity();

			priceStep = security.Price.Increment;

			marketData.ContractSize = security.ContractSize;
			isBaseActiveEnabled = security.BalanceSource == SecurityBalanceMode.BaseActive || security.BalanceSource == SecurityBalanceMode.Both;
			isQuoteActiveEnabled = security.BalanceSource == SecurityBalanceMode.QuoteActive || security.BalanceSource == SecurityBalanceMode.Both;
		}

		private IDisposable Subscribe()
		{
			return new DisposableToken(false)
				.Attach(SubscribeAllUserBalances(UserBalancesHandler))
				.Attach(SubscribeUserLeverage(UserLeverageHandler))
				.Attach(SubscribeOrderBook(OrderBookHandler))
				.Attach(SubscribeMarkPrice(MarkPriceHandler));
		}

		/// <summary>
		/// Balances from other connections or markets are ignored. A matching balance republishes
		/// the maximum even when its asset is neither base nor quote.
		/// </summary>
		private void UserBalancesHandler(IUserBalance balance)
		{
			if(!InstrumentKey.IsInstrumentBalance(balance))
			{
				return;
			}

			if(isBaseActiveEnabled && balance.Key.Asset == security.BaseActive)
			{
				// A free balance of zero keeps the previous deposit instead of overwriting it.
				marketData.BaseDeposit = (balance.Free != 0) ? balance.Free : marketData.BaseDeposit;
			}

			if(isQuoteActiveEnabled && balance.Key.Asset == security.QuoteActive)
			{
				marketData.QuoteDeposit = (balance.Free != 0) ? balance.Free : marketData.QuoteDeposit;
			}

			PublishMaxLotChanged();
		}

		private void UserLeverageHandler(IUserLeverage leverage)
		{
			if(leverage.Key.Equals(InstrumentKey))
			{
				// Only the long leverage is used, and values below 1 are raised to 1, so 0.5
				// becomes 1.
				marketData.Leverage = (leverage.LongLeverage < 1) ? 1m : leverage.LongLeverage;

				PublishMaxLotChanged();
				actionLeverageChanged.Invoke(marketData.Leverage);
			}
		}

		private void OrderBookHandler(IOrderBook orderBook)
		{
			marketData.BestAsk = orderBook.Asks.BestLevel.Price;
			marketData.BestBid = orderBook.Bids.BestLevel.Price;

			// Price is the midpoint of best ask and bid, rounded to the price step; an ask of 101
			// and a bid of 100 give 100.5 before rounding.
			marketData.Price = ((marketData.BestAsk + marketData.BestBid) / 2).RoundToStep(priceStep, true);

			PublishMinLotChanged();
			PublishMaxLotChanged();
		}

		private void MarkPriceHandler(IMarkPrice markPrice)
		{
			marketData.MarkPrice = markPrice.Price;

			PublishMaxLotChanged();
		}

		private void PublishMinLotChanged()
		{
			actionMinLotChanged.Invoke(LotRangeCalc.CalcMin(marketData, security, InstrumentKey));
		}

		private void PublishMaxLotChanged()
		{
			actionMaxLotChanged.Invoke(LotRangeCalc.CalcMax(marketData, security, InstrumentKey));
		}
		#endregion
	}
}
