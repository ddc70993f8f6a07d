/*
 * Computes the smallest and largest lot that can be traded, from the current LotMarketData and the
 * security's limits, branching on exchange type. Maxima are rounded toward zero and the minimum
 * upward, to the security's quantity accuracy.
 */
using WelteZa.Connectors.Common;
using System;
using System.Linq;

namespace WelteZa.Components.PnlWidget
{
	internal static class LotRangeCalc
	{
		/// <summary>
		/// Raises the best ask by 0.05% when sizing the maximum futures and CoinM buys.
		/// </summary>
		private const decimal cross_factor = 1.0005m;

		public static MaxLot CalcMax(LotMarketData marketData, ISecurity security, IInstrumentKey instrument)
		{
			if (marketData.Price <= 0)
			{
				return new MaxLot(0, 0);
			}

			switch (instrument.MarketKey.Exchange)
			{
				case ExchangeType.SpotSmartX:
					// For spot, the maximum buy is the quote balance converted to base at the mid
					// price and rounded toward zero; the maximum sell is the base balance.
					return new MaxLot(Math.Round(marketData.QuoteDeposit / marketData.Price, security.Quantity.Accuracy, MidpointRounding.ToZero), marketData.BaseDeposit);

				case ExchangeType.FuturesSmartX:
					{
						var buyPrice = marketData.BestAsk * cross_factor;

						// Example: quote 1000, leverage 10, ask 100 (buy price 100.05) and mark
						// 100 give 10000 / (100.05 + 1000.5 - 1000) = 10000 / 100.55, about 99.45.
						var buy = marketData.QuoteDeposit * marketData.Leverage / (buyPrice + buyPrice * marketData.Leverage - marketData.MarkPrice * marketData.Leverage);
						var bestBidPrice = marketData.BestBid;
						var sell = marketData.QuoteDeposit * marketData.Leverage / bestBidPrice;

						return new MaxLot(Math.Round(buy, security.Quantity.Accuracy, MidpointRounding.ToZero), Math.Round(sell, security.Quantity.Accuracy, MidpointRounding.ToZero));
					}

				case ExchangeType.CoinMSmartX:
					{
						var buyPrice = marketData.BestAsk * cross_factor;

						var buy = marketData.BaseDeposit * marketData.Leverage * (buyPrice + buyPrice * marketData.Leverage - marketData.MarkPrice * marketData.Leverage) / security.ContractSize;
						var bestBidPrice = marketData.BestBid;
						var sell = marketData.BaseDeposit * marketData.Leverage * bestBidPrice / security.ContractSize;

						// CoinM maxima are whole numbers, truncated toward zero.
						return new MaxLot(Math.Round(buy, 0, MidpointRounding.ToZero), Math.Round(sell, 0, MidpointRounding.ToZero));
					}

				default:
					return new MaxLot(0, 0);
			}
		}

		public static decimal CalcMin(LotMarketData marketData, ISecurity security, IInstrumentKey instrumentKey)
		{
			// Every CoinM instrument gets a fixed minimum of 1.
			if(instrumentKey.MarketKey.Exchange == ExchangeType.CoinMSmartX)
				return 1;

			decimal minLot = marketData.Price > 0 ? security.MinNotional / marketData.Price : 0;
			// Example: minimum 0.001, step 0.001, MinNotional 5 and price 2000 give max(0.001,
			// 0.001, 0.0025) = 0.0025, which rounds up at accuracy 3 to 0.003.
			decimal rawMinLot = Enumerable.Max(new[] { security.Quantity.Minimum, security.Quantity.Increment, minLot });

			return Math.Round(rawMinLot, security.Quantity.Accuracy, MidpointRounding.ToPositiveInfinity);
		}
	}
}
