/*
 * Declares conversions of a lot amount between base-asset, quote-asset and deposit-percentage
 * terms, all taking lot market data; the deposit conversions also take which asset counts as the
 * deposit.
 */
namespace WelteZa.Components.PnlWidget
{
    internal interface ILotCalc
    {
        decimal BaseToQuote(decimal baseActive, LotMarketData marketLotData);
        decimal BaseToDeposit(decimal baseActive, LotMarketData marketLotData, DepositOption depositOption);

        decimal QuoteToBase(decimal quoteActive, LotMarketData marketLotData);
        decimal QuoteToDeposit(decimal quoteActive, LotMarketData marketLotData, DepositOption depositOption);
        
        decimal DepositToBase(decimal depositPercentage, LotMarketData marketLotData, DepositOption depositOption);
        decimal DepositToQuote(decimal depositPercentage, LotMarketData marketLotData, DepositOption depositOption);
    }

    /// <summary>
    /// Chooses whether the deposit is counted in the base asset or in the quote asset.
    /// </summary>
    enum DepositOption
    {
        DepositAsBaseActive = 0,
        DepositAsQuoteActive = 1
    }
}
