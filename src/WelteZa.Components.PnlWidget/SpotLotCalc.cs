/*
 * Converts a spot lot between base quantity, quote amount at the current price and deposit
 * percentage. DepositOption picks the balance the percentage refers to: either the base balance
 * directly, or the quote balance compared with the lot's value at Price. Unknown options yield 0,
 * as do zero divisors.
 */
namespace WelteZa.Components.PnlWidget
{
	internal class SpotLotCalc : ILotCalc
	{
		public decimal BaseToQuote(decimal baseActive, LotMarketData marketLotData)
		{
			return baseActive * marketLotData.Price;
		}

		public decimal BaseToDeposit(decimal baseActive, LotMarketData marketLotData, DepositOption depositOption)
		{
			switch (depositOption)
			{
				case DepositOption.DepositAsBaseActive:
				{
					if(marketLotData.BaseDeposit == 0)
						return 0;

					// Example: 0.5 base against a base balance of 2 is 0.5 * 100 / 2 = 25%.
					return baseActive * 100 / marketLotData.BaseDeposit;
				}
				case DepositOption.DepositAsQuoteActive:
				{
					if(marketLotData.QuoteDeposit == 0)
						return 0;

					// Example: 0.5 base at price 20000 against a quote balance of 20000 is 0.5 *
					// 20000 * 100 / 20000 = 50%.
					return baseActive * marketLotData.Price * 100 / marketLotData.QuoteDeposit;
				}
				default:
					return 0;
			}
		}

		public decimal QuoteToBase(decimal quoteActive, LotMarketData marketLotData)
		{
			if(marketLotData.Price == 0)
				return 0;

			return quoteActive / marketLotData.Price;
		}

		public decimal QuoteToDeposit(decimal quoteActive, LotMarketData marketLotData, DepositOption depositOption)
		{
			switch (depositOption)
			{
				case DepositOption.DepositAsBaseActive:
				{
					if(marketLotData.Price == 0 || marketLotData.BaseDeposit == 0)
						return 0;

					return quoteActive / marketLotData.Price * 100 / marketLotData.BaseDeposit;
				}
				case DepositOption.DepositAsQuoteActive:
				{
					if(marketLotData.QuoteDeposit == 0)
						return 0;

					return quoteActive * 100 / marketLotData.QuoteDeposit;
				}
				default:
					return 0;
			}
		}

		public decimal DepositToBase(decimal depositPercentage, LotMarketData marketLotData, DepositOption depositOption)
		{
			switch (depositOption)
			{
				case DepositOption.DepositAsBaseActive:
					// There is no divisor here, so a zero balance gives 0 without a check; 25% of
					// 2 is 0.5.
					return depositPercentage * marketLotData.BaseDeposit / 100;

				case DepositOption.DepositAsQuoteActive:
				{
					if(marketLotData.Price == 0)
						return 0;

					// Inverse of the quote case: 50% of 20000 at price 20000 gives 50 * 20000 /
					// 2000000 = 0.5.
					return depositPercentage * marketLotData.QuoteDeposit / (100 * marketLotData.Price);
				}
				default:
					return 0;
			}
		}

		public decimal DepositToQuote(decimal depositPercentage, LotMarketData marketLotData, DepositOption depositOption)
		{
			switch (depositOption)
			{
				case DepositOption.DepositAsBaseActive:
					return depositPercentage * marketLotData.BaseDeposit * marketLotData.Price / 100;

				case DepositOption.DepositAsQuoteActive:
					return depositPercentage * marketLotData.QuoteDeposit / 100;

				default:
					return 0;
			}
		}
	}
}
