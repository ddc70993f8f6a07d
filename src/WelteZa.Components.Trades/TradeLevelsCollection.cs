/*
 * Rebuilds a ladder of price levels around the track range's mid value on each order-book update.
 * It holds 250 ask levels from the mid upward and 250 bid levels from one step below the mid
 * downward, each with its book volume or zero. Volumes accumulate outward from the mid on each
 * side, and levels are found by exact price. Totals, display flags and the number format are
 * carried along with the levels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using WelteZa.Common;
using WelteZa.Connectors.Common;

namespace WelteZa.Components.Trades;

[DebuggerDisplay("Count={Count}")]
internal class TradeLevelsCollection : IReadOnlyCollection<TradeLevel>
{
    /// <summary>
    /// The level count per side, so a full rebuild holds 500 levels.
    /// </summary>
    private const int MaxLevelsCount = 250;
    /// <summary>
    /// Cloned because the invariant instance is read-only, and the digits change with
    /// DecimalPlaces.
    /// </summary>
    private readonly NumberFormatInfo numberFormatInfo = (NumberFormatInfo)NumberFormatInfo.InvariantInfo.Clone();
    private readonly SafeDictionary<decimal, TradeLevel> levels = new SafeDictionary<decimal, TradeLevel>();
    private int decimalPlaces;

    public TradeLevelsCollection()
    {
        numberFormatInfo.NumberGroupSeparator = " ";
        numberFormatInfo.NumberDecimalDigits = decimalPlaces;
    }

    public int Count => levels.Count;

    public ITrackRange TrackRange { get; set; }

    public decimal TotalAsksVolume { get; set; }

    public decimal TotalBidsVolume { get; set; }

    public decimal MaxTotalVolume { get; set; }

    /// <summary>
    /// Stays true until TradeLevelsUpdater copies ShowTotalQuantities onto it.
    /// </summary>
    public bool ShowTotalVolumes { get; set; } = true;

    public int GridSize { get; set; }

    public int DecimalPlaces
    {
        get => decimalPlaces;
        set
        {
            if (FieldHelper.SetValue(ref decimalPlaces, value))
            {
                numberFormatInfo.NumberDecimalDigits = decimalPlaces;
            }
        }
    }

    public bool ShowCumulativeVolumes { get; internal set; }

    public int CumulativeVolumePercent { get; internal set; }

    internal NumberFormatInfo NumberFormatInfo => numberFormatInfo;

    public IEnumerator GetEnumerator() => levels.GetValues().GetEnumerator();

    IEnumerator<TradeLevel> IEnumerable<TradeLevel>.GetEnumerator()
        => levels.GetValues().GetEnumerator();

    /// <summary>
    /// Needs an exact decimal match, so a price off the step grid or beyond 250 steps from the mid
    /// gives null.
    /// </summary>
    internal TradeLevel GetLevel(decimal level)
    {
        return levels.TryGetValue(level, out var tradeLevel)
            ? tradeLevel
            : null;
    }

    internal void Update(IOrderBook orderBook)
    {
        // Cleared first, so no levels from a previous mid remain.
        levels.Clear();

        TotalAsksVolume = orderBook.TotalAsks;
        TotalBidsVolume = orderBook.TotalBids;
        MaxTotalVolume = Math.Max(TotalAsksVolume, TotalBidsVolume);

        // Grid marks use the book's price increment together with GridSize, while the ladder
        // advances by TrackRange.Step.
        var gridStep = orderBook.PriceRange.Increment;

        // TrackRange must be set before Update; TradeLevelsUpdater assigns it on each call.
        var levelPrice = TrackRange.MidValue;

        var cumulativeVolume = 0m;

        // Example: with a mid of 1000 and a step of 1, asks cover 1000 to 1249 and bids cover 999
        // down to 750.
        for (var i = 0; i < MaxLevelsCount; i++)
        {
            var volume = orderBook.Asks.TryGetValue(levelPrice, out var item)
                ? item.Volume
                : 0;

            // A running sum from the mid outward: ask volumes 3, 0, 2 give cumulative values 3, 3,
            // 5.
            cumulativeVolume += volume;

            levels.Add(levelPrice, new TradeLevel
            {
                Price = levelPrice,
                Volume = volume,
                CumulativeVolume = cumulativeVolume,
                LevelType = OrderBookSide.Ask,
                IsGridLevel = levelPrice.IsMultipleOf(gridStep, GridSize)
            });

            levelPrice += TrackRange.Step;
        }

        cumulativeVolume = 0m;

        // Bids start one step below the mid, so the mid price is an ask level and no price appears
        // on both sides.
        levelPrice = TrackRange.MidValue - TrackRange.Step;

        for (var i = 0; i < MaxLevelsCount; i++)
        {
            var volume = orderBook.Bids.TryGetValue(levelPrice, out var item)
                ? item.Volume
                : 0;

            cumulativeVolume += volume;

            levels.Add(levelPrice, new TradeLevel
            {
                Price = levelPrice,
                Volume = volume,
                CumulativeVolume = cumulativeVolume,
                LevelType = OrderBookSide.Bid,
                IsGridLevel = levelPrice.IsMultipleOf(gridStep, GridSize)
            });

            levelPrice -= TrackRange.Step;
        }
    }
}
