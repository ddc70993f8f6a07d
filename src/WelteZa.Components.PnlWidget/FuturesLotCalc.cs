/*
 * Converts a lot between base quantity, margin in quote currency and percentage of the quote
 * balance for the futures and option exchange types. The quote amount is the position value
 * divided by leverage. Each guarded method returns 0 when a divisor it checks is zero.
 */
namespace WelteZa.Components.PnlWidget
{
	internal class FuturesLotCalc : ILotCalc
	{
		public decimal BaseToQuote(decimal baseActive, LotMarketData marketLotData)
		{
			if (marketLotData.Price == 0 || marketLotData.Leverage == 0)
			{
				return 0;
			}

			// Example: 2 units at price 100 with leverage 10 need 2 * 100 / 10 = 20 of margin.
			return baseActive * marketLotData.Price / marketLotData.Leverage;
		}

		public decimal BaseToDeposit(decimal baseActive, LotMarketData marketLotData, DepositOption depositOption)
		{
			if (marketLotData.QuoteDeposit == 0 || marketLotData.Leverage == 0)
			{
				return 0;
			}

			// With the same data and a quote balance of 200, this gives 2 * 100 * 100 / (200 * 10)
			// = 10%.
			return baseActive * marketLotData.Price * 100 / (marketLotData.QuoteDeposit * marketLotData.Leverage);
		}

		public decimal QuoteToBase(decimal quoteActive, LotMarketData marketLotData)
		{
			if (marketLotData.Price == 0 || marketLotData.Leverage == 0)
			{
				return 0;
			}

			return quoteActive * marketLotData.Leverage / marketLotData.Price;
		}

		public decimal QuoteToDeposit(decimal quoteActive, LotMarketData marketLotData, DepositOption depositOption)
		{
			if (marketLotData.QuoteDeposit == 0 || marketLotData.Leverage == 0)
			{
				return 0;
			}

			// The quote is already the margin. Example: a margin of 20 against a deposit of 200
			// gives 20 * 100 / 200 = 10%.
			return quoteActive * 100 / marketLotData.QuoteDeposit;
		}

		public decimal DepositToBase(decimal depositPercentage, LotMarketData marketLotData, DepositOption depositOption)
		{
			if (marketLotData.Price == 0 || marketLotData.Leverage == 0)
			{
				return 0;
			}

			// Inverse of BaseToDeposit: 10% of 200 with leverage 10 at price 100 gives 10 * 200 *
			// 10 / (100 * 100) = 2 units.
			return depositPercentage * marketLotData.QuoteDeposit * marketLotData.Leverage / (100 * marketLotData.Price);
		}

		public decimal DepositToQuote(decimal depositPercentage, LotMarketData marketLotData, DepositOption depositOption)
		{
			return depositPercentage * marketLotData.QuoteDeposit * marketLotData.Leverage / 100;
		}
	}
}
