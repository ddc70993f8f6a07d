/*
 * Holds a mutable snapshot of prices, balances, leverage and contract size for the lot
 * calculators, plus a MaxLot pair of buy and sell limits. Leverage defaults to 1, ContractSize to
 * 10 and MarkPrice to 1 until updates arrive.
 */
namespace WelteZa.Components.PnlWidget
{
	internal class LotMarketData
	{
		public decimal Price { get; set; }
		public decimal BestAsk { get; set; }
		public decimal BestBid { get; set; }

		public decimal BaseDeposit { get; set; }
		public decimal QuoteDeposit { get; set; }

		public decimal Leverage { get; set; } = 1;
		public decimal ContractSize { get; set; } = 10;

		public decimal MarkPrice { get; set; } = 1;
	}

	internal class MaxLot
	{
		public MaxLot(decimal maxBuy, decimal maxSell)
		{
			MaxBuy = maxBuy;
			MaxSell = maxSell;
		}

		public decimal MaxBuy { get; }
		public decimal MaxSell { get; }
	}
}
