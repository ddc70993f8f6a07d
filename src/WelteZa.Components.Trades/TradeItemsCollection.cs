/*
 * Keeps the last 500 trade rows, formats their quantities and sizes their markers. CreateNewItem
 * fills a pooled TradeItem from a tick. Update then either appends it or, with aggregation on,
 * merges it into the last row when event time and side match, and returns the merged item to the
 * pool. When the list is full, the oldest row is removed and pooled. Changing DecimalPlaces
 * reformats every stored row, and UpdateTradesRadiuses recomputes or clears every radius.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using WelteZa.Common;
using WelteZa.Connectors.Common;

namespace WelteZa.Components.Trades;

internal class TradeItemsCollection
{
    private const int MaxItemsCount = 500;
    /// <summary>
    /// Sized with the same cap as the list, since evicted and merged items come back here for
    /// reuse.
    /// </summary>
    private readonly ObjectPool<TradeItem> itemsPool = new ObjectPool<TradeItem>(MaxItemsCount);
    /// <summary>
    /// A clone is used because the invariant instance is read-only, and this one has its separator
    /// and decimal digits changed.
    /// </summary>
    private readonly NumberFormatInfo numberFormatInfo = (NumberFormatInfo)NumberFormatInfo.InvariantInfo.Clone();
    private readonly SafeList<TradeItem> trades = new SafeList<TradeItem>();
    private int decimalPlaces;

    public TradeItemsCollection()
    {
        numberFormatInfo.NumberGroupSeparator = " ";
        // decimalPlaces is 0 here, so "{0:F}" prints whole numbers until DecimalPlaces is set.
        numberFormatInfo.NumberDecimalDigits = decimalPlaces;
    }

    public int Count => trades.Count;

    public decimal LevelStep { get; set; }

    public bool UseSegregation { get; set; }

    /// <summary>
    /// Called without a null check whenever UseSegregation is true, so it must be set before items
    /// are created or radii updated.
    /// </summary>
    public Func<decimal, double> GetRadius { get; set; }

    public int DecimalPlaces
    {
        get => decimalPlaces;
        set => SetDecimalPlaces(value);
    }

    public bool ShowConnectorLine { get; set; }

    public bool ShowAggregatedTrades { get; set; }

    public TradeItem this[int index]
    {
        get
        {
            trades.TryGetByIndex(index, out var tradeItem);

            return tradeItem;
        }
    }

    public void Dispose()
    {
        trades.Clear();
    }

    /// <summary>
    /// Only when FieldHelper.SetValue reports a change are the format and every stored row's
    /// strings rebuilt.
    /// </summary>
    private void SetDecimalPlaces(int value)
    {
        if (FieldHelper.SetValue(ref decimalPlaces, value))
        {
            numberFormatInfo.NumberDecimalDigits = decimalPlaces;

            trades.ForEach(item =>
            {
                item.FormattedQuantityString = GetFormatedQuantityString(item.Quantity);
                item.OriginalQuantityString = GetOriginalQuantityString(item.Quantity);
            });
        }
    }

    internal TradeItem CreateNewItem(ITick tick)
    {
        var tradeItem = itemsPool.Get();

        // The number comes from IdGenerator, not from the tick, and it is the key ToDictionary
        // uses.
        tradeItem.TradeNum = IdGenerator.GetNext();
        tradeItem.EventTime = tick.EventTime;
        tradeItem.Price = tick.Price;
        tradeItem.Quantity = tick.Quantity;
        tradeItem.OriginalQuantityString = GetOriginalQuantityString(tick.Quantity);
        tradeItem.FormattedQuantityString = GetFormatedQuantityString(tick.Quantity);
        tradeItem.OrderSide = tick.BuySell;

        // A null radius means no size; with segregation off, every row stays null.
        tradeItem.Radius = UseSegregation
            ? GetRadius(tradeItem.Quantity)
            : (double?)null;

        // Reset because a pooled item may still carry the aggregate state and price range from an
        // earlier use.
        tradeItem.IsAggregateItem = false;
        tradeItem.HighPrice = 0m;
        tradeItem.LowPrice = 0m;

        return tradeItem;
    }

    /// <summary>
    /// The item may be merged and returned to the pool, so the caller must not keep using it
    /// afterwards.
    /// </summary>
    internal void Update(TradeItem item)
    {
        if (ShowAggregatedTrades)
        {
            CreateAggrated(item);
        }
        else
        {
            AddNewItem(item);
        }
    }

    private void CreateAggrated(TradeItem item)
    {
        var lastItem = GetLastOrDefault();

        // Example: the last row is a buy at time T, price 100, quantity 2; a buy at T, price 101,
        // quantity 3 turns it into an aggregate with High 101, Low 100 and quantity 5.
        if (lastItem != null && lastItem.EventTime == item.EventTime && lastItem.OrderSide == item.OrderSide)
        {
            // Once a row is aggregated, High and Low already hold its range; before that they are
            // 0, so the first merge starts from the row's own Price.
            if (lastItem.IsAggregateItem)
            {
                lastItem.HighPrice = Math.Max(lastItem.HighPrice, item.Price);
                lastItem.LowPrice = Math.Min(lastItem.LowPrice, item.Price);
            }
            else
            {
                lastItem.HighPrice = Math.Max(lastItem.Price, item.Price);
                lastItem.LowPrice = Math.Min(lastItem.Price, item.Price);
            }

            lastItem.Quantity += item.Quantity;
            lastItem.Radius = UseSegregation ? GetRadius(lastItem.Quantity) : (double?)null;
            lastItem.FormattedQuantityString = GetFormatedQuantityString(lastItem.Quantity);
            lastItem.OriginalQuantityString = GetOriginalQuantityString(lastItem.Quantity);

            lastItem.IsAggregateItem = true;

            // The merged item was never added to the list, so it goes straight back to the pool.
            itemsPool.Return(item);
        }
        else
        {
            AddNewItem(item);
        }
    }

    internal void UpdateTradesRadiuses()
    {
        if (UseSegregation)
        {
            trades.ForEach(item => item.Radius = GetRadius(item.Quantity));
        }
        else
        {
            trades.ForEach(item => item.Radius = null);
        }
    }

    private void AddNewItem(TradeItem tradeItem)
    {
        // Evicts before adding, so the list stays at 500 as long as items are added only here.
        if (trades.Count == MaxItemsCount)
        {
            var firstItem = trades.FirstOrDefault();

            trades.Remove(firstItem);
            // The evicted item can come back from the next CreateNewItem call.
            itemsPool.Return(firstItem);
        }

        trades.Add(tradeItem);
    }

    internal IEnumerable<TradeItem> Reverse()
    {
        for (var i = trades.Count - 1; i >= 0; i--)
        {
            trades.TryGetByIndex(i, out var item);

            yield return item;
        }
    }

    private TradeItem GetLastOrDefault() => trades.LastOrDefault();

    /// <summary>
    /// Above 1,000, 1,000,000 and 1,000,000,000 the value is shortened to K, M or B with whole
    /// units: 1,500 gives 2K, and 2,500 also gives 2K, because decimal Math.Round rounds half to
    /// even. Exactly 1,000 is printed in full.
    /// </summary>
    private string GetFormatedQuantityString(decimal quantity)
    {
        if (quantity > 1_000_000)
        {
            if (quantity > 1_000_000_000)
            {
                return $"{(int)Math.Round(quantity / 1_000_000_000)}B";
            }

            return $"{(int)Math.Round(quantity / 1_000_000)}M";
        }

        if (quantity > 1_000)
        {
            return $"{(int)Math.Round(quantity / 1_000)}K";
        }

        return string.Format(numberFormatInfo, "{0:F}", quantity);
    }

    /// <summary>
    /// The full value with DecimalPlaces digits, kept alongside the shortened form.
    /// </summary>
    private string GetOriginalQuantityString(decimal quantity)
    {
        return string.Format(numberFormatInfo, "{0:F}", quantity);
    }

    /// <summary>
    /// Dictionary.Add throws if two rows share a TradeNum.
    /// </summary>
    internal void ToDictionary(Dictionary<long, TradeItem> dictionary)
    {
        dictionary.Clear();

        trades.ForEach(x => dictionary.Add(x.TradeNum, x));
    }
}
