/*
 * Converts a lot between contract count, quote amount and deposit percentage for the CoinM
 * exchange type. It uses the contract size, leverage, price and base balance held in
 * LotMarketData. Each guarded method returns 0 instead of dividing when a divisor it checks is
 * zero.
 */
namespace WelteZa.Components.PnlWidget
{
	internal class CoinMLotCalc : ILotCalc
	{
		public decimal BaseToQuote(decimal baseActive, LotMarketData marketLotData)
		{
			if (marketLotData.ContractSize == 0 || marketLotData.Leverage == 0)
			{
				return 0;
			}

			// Example: 3 contracts with ContractSize 10 and Leverage 5 give 3 * 10 / 5 = 6.
			return baseActive * marketLotData.ContractSize / marketLotData.Leverage;
		}

		public decimal BaseToDeposit(decimal baseActive, LotMarketData marketLotData, DepositOption depositOption)
		{
			if (marketLotData.Price == 0 || marketLotData.BaseDeposit == 0 || marketLotData.Leverage == 0)
			{
				return 0;
			}

			// The percentage is taken against the base balance. Example: 3 contracts, ContractSize
			// 10, BaseDeposit 2, Price 50 and Leverage 5 give 3000 / 500 = 6%.
			return baseActive * marketLotData.ContractSize * 100 / (marketLotData.BaseDeposit * marketLotData.Price * marketLotData.Leverage);
		}

		public decimal QuoteToBase(decimal quoteActive, LotMarketData marketLotData)
		{
			if (marketLotData.ContractSize == 0 || marketLotData.Leverage == 0)
			{
				return 0;
			}

			return quoteActive * marketLotData.Leverage / marketLotData.ContractSize;
		}

		public decimal QuoteToDeposit(decimal quoteActive, LotMarketData marketLotData, DepositOption depositOption)
		{
			if (marketLotData.Price == 0 || marketLotData.BaseDeposit == 0 || marketLotData.Leverage == 0)
			{
				return 0;
			}

			return quoteActive / marketLotData.Price * 100 / marketLotData.BaseDeposit;
		}

		public decimal DepositToBase(decimal depositPercentage, LotMarketData marketLotData, DepositOption depositOption)
		{
			if (marketLotData.ContractSize == 0)
			{
				return 0;
			}

			// Inverse of BaseToDeposit: 6% with the same data gives 6 * 2 * 5 * 50 / (100 * 10) =
			// 3 contracts.
			return depositPercentage * marketLotData.BaseDeposit * marketLotData.Leverage * marketLotData.Price / (100 * marketLotData.ContractSize);
		}

		public decimal DepositToQuote(decimal depositPercentage, LotMarketData marketLotData, DepositOption depositOption)
		{
			return depositPercentage * marketLotData.BaseDeposit * marketLotData.Leverage * marketLotData.Price / 100;
		}
	}
}
