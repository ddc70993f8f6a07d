/*
 * Keeps the best-ask and best-bid pairs for the spread chart. UpdateBestPrices stores the latest
 * pair from the order book, and AddTick appends that pair, dropping the oldest once the count
 * passes 500. AddTick adds nothing until a first order book has arrived.
 */
using System.Collections.Generic;
using System.Linq;
using WelteZa.Common;
using WelteZa.Connectors.Common;

namespace WelteZa.Components.Trades;

internal class SpreadChartCollection
{
    private const int MaxItemsCount = 500;
    private readonly SafeList<SpreadChartItem> items = new SafeList<SpreadChartItem>();
    private SpreadChartItem latestPrices;

    public bool IsEnabled { get; set; }

    public int Scale { get; set; }

    public int Count => items.Count;

    /// <summary>
    /// Yields the newest pair first, walking the indices down from the end.
    /// </summary>
    public IEnumerable<SpreadChartItem> Reverse()
    {
        for (var i = items.Count - 1; i >= 0; i--)
        {
            items.TryGetByIndex(i, out var item);

            yield return item;
        }
    }

    /// <summary>
    /// Builds a new object rather than editing the old one, so pairs already added keep their
    /// prices.
    /// </summary>
    internal void UpdateBestPrices(IOrderBook orderBook)
    {
        latestPrices = new SpreadChartItem
        {
            BestAsk = orderBook.Asks.BestLevel.Price,
            BestBid = orderBook.Bids.BestLevel.Price
        };
    }

    internal void AddTick()
    {
        if (latestPrices != null)
        {
            items.Add(latestPrices);

            if (items.Count > MaxItemsCount)
            {
                items.Remove(items.FirstOrDefault());
            }
        }
    }
}

internal class SpreadChartItem
{
    public decimal BestAsk { get; set; }

    public decimal BestBid { get; set; }
}
