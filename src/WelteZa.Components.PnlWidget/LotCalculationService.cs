/*
 * Keeps one lot in sync across base quantity, quote amount and deposit percentage for a single
 * instrument. Initialize stores the security, its price step and an ILotCalc chosen by exchange
 * type. The By methods convert whichever value was edited into a base quantity, round it up to the
 * quantity step, recompute the other two values from that base and save the model. The
 * LotMarketData instance comes from the constructor, so any updates its owner makes feed every
 * later calculation.
 */
using System;
using WelteZa.Common;
using WelteZa.Connectors.Common;

namespace WelteZa.Components.PnlWidget
{
	internal class LotCalculationService
	{
		private readonly LotMarketData marketData;
		private ISecurity? security;
		private ILotCalc lotCalc;
		private bool isBaseDeposit;
		private decimal priceStep;

		public LotCalculationService(LotMarketData marketData)
		{
			this.marketData = marketData;
		}

		#region Properties

		public bool IsBaseDeposit
		{
			get => isBaseDeposit;
			set => isBaseDeposit = value;
		}

		#endregion

		#region Public Methods

		public void Initialize(IInstrumentKey instrument, ISecurity security)
		{
			ArgumentNullException.ThrowIfNull(security);
			this.security = security;

			priceStep = security.Price.Increment;

			lotCalc = GetLotCalc(instrument.MarketKey.Exchange);
		}

		public decimal RoundBaseActive(decimal baseActive, decimal stepSize)
		{
			// Math.Round uses banker's rounding, so the next check lifts any result below the
			// input by one step, which makes this a round-up. Example: 0.123 with step 0.01 rounds
			// to 0.12 and is then lifted to 0.13.
			decimal rounded = Math.Round(baseActive / stepSize) * stepSize;
			
			if(rounded < baseActive)
				rounded += stepSize;

			return rounded.Normalize();
		}

		#endregion

		public void ByBaseActive(LotWidgetItemSettings model)
		{
			model.QuoteActive = lotCalc.BaseToQuote(model.BaseActive, marketData).RoundToStep(priceStep, false);
			// The percentage is cut to two decimals toward negative infinity, so 12.349 becomes
			// 12.34.
			model.DepositPercentage = Math.Round(lotCalc.BaseToDeposit(model.BaseActive, marketData, IsBaseDeposit ? DepositOption.DepositAsBaseActive : DepositOption.DepositAsQuoteActive), 2, MidpointRounding.ToNegativeInfinity);
			model.Save(true);
		}

		public void ByQuoteActive(LotWidgetItemSettings model)
		{
			if(security == null)
			{
				return;
			}

			decimal baseActive = lotCalc.QuoteToBase(model.QuoteActive, marketData);
			// The edited quote is replaced by one rederived from the rounded base, so all three
			// values agree.
			model.BaseActive = RoundBaseActive(baseActive, security.Quantity.Increment);
			ByBaseActive(model);
		}

		public void ByDepositPercentage(LotWidgetItemSettings model)
		{
			if(security == null)
			{
				return;
			}

			decimal baseActive = lotCalc.DepositToBase(model.DepositPercentage, marketData, IsBaseDeposit ? DepositOption.DepositAsBaseActive : DepositOption.DepositAsQuoteActive);

			model.BaseActive = RoundBaseActive(baseActive, security.Quantity.Increment);
			ByBaseActive(model);
		}

		#region Private Methods

		/// <summary>
		/// Option instruments share the futures formulas; any other exchange type throws.
		/// </summary>
		private ILotCalc GetLotCalc(ExchangeType exchange)
		{
			return exchange switch
			{
				ExchangeType.SpotSmartX => new SpotLotCalc(),
				ExchangeType.FuturesSmartX => new FuturesLotCalc(),
				ExchangeType.CoinMSmartX => new CoinMLotCalc(),
				ExchangeType.OptionSmartX => new FuturesLotCalc(),
				_ => throw new NotImplementedException()
			};
		}
		#endregion
	}
}
