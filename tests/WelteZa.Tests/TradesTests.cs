/*
 * Drives the trades tape's collections directly. Ticks become items that merge, format and get
 * radii. An order book becomes price levels around the mid. The updater flushes ticks buffered
 * from another thread. The settings model cascades its thresholds and writes them to a file. Key
 * only tags ticks and books with an instrument; no connector is reached.
 */
using System.Text.Json.Nodes;
using WelteZa.Common;
using WelteZa.Common.Services;
using WelteZa.Common.Settings;
using WelteZa.Components.Trades;
using WelteZa.Connectors.Common;

namespace WelteZa.Tests;

[Collection("Exchange")]
public class TradesTests
{
    private static readonly IInstrumentKey Key = InstrumentKey.Parse("sim-1:SmartX:FuturesSmartX:BTCUSDT");

    private static TradeItem Add(TradeItemsCollection items, long time, decimal price, decimal quantity, OrderSide side)
    {
        // CreateNewItem alone doesn't add the item; Update merges it into the last one or appends
        // it.
        var item = items.CreateNewItem(new Tick(Key, time, price, quantity, side));
        items.Update(item);
        return item;
    }

    [Fact]
    public void TradeItemsMergeSameMomentTradesWithTextsAndRadii()
    {
        var settings = new TradesSettings { SmallItemValue = 1, MiddleItemValue = 10, LargeItemValue = 100 };
        var items = new TradeItemsCollection { ShowAggregatedTrades = true, UseSegregation = true, GetRadius = settings.GetRadius };

        // The two buys at time 1 merge into one item with summed quantity and high and low price,
        // while the sell at that time stays apart, so merging is per moment and side.
        var first = Add(items, 1, 100, 0.5m, OrderSide.Buy);
        Add(items, 1, 101, 1500, OrderSide.Buy);
        Add(items, 1, 99, 5, OrderSide.Sell);
        Add(items, 2, 99, 2_400_000, OrderSide.Sell);
        Add(items, 3, 99, 3_000_000_000, OrderSide.Sell);

        Assert.Equal(4, items.Count);
        Assert.True(first.IsAggregateItem);
        Assert.Equal((1500.5m, 101m, 100m), (first.Quantity, first.HighPrice, first.LowPrice));
        // Quantities shorten with K, M and B: 1500.5 shows "2K" and 2,400,000 "2M".
        Assert.Equal(new[] { "2K", "5", "2M", "3B" }, Enumerable.Range(0, 4).Select(i => items[i].FormattedQuantityString));
        // Against thresholds 1, 10 and 100, the 5 gets radius 5 and the three large quantities 15.
        Assert.Equal(new double?[] { 15, 5, 15, 15 }, Enumerable.Range(0, 4).Select(i => items[i].Radius));

        items.DecimalPlaces = 2;
        Assert.Equal("5.00", items[1].FormattedQuantityString);
        Assert.Equal("2400000.00", items[2].OriginalQuantityString);

        // Without segregation the radii are cleared once recalculated.
        items.UseSegregation = false;
        items.UpdateTradesRadiuses();
        Assert.Null(items[0].Radius);
    }

    [Fact]
    public void TradeItemsKeepTheLast500()
    {
        // Aggregation is off by default, so the 600 ticks at one moment stay separate and the
        // oldest 100 are dropped: prices 200 to 699 remain.
        var items = new TradeItemsCollection();
        for (var i = 0; i < 600; i++)
            Add(items, 1, 100 + i, 1, OrderSide.Buy);

        Assert.Equal(500, items.Count);
        Assert.Equal(200, items[0].Price);
        Assert.Equal(699, items.Reverse().First().Price);
    }

    [Fact]
    public void TradeLevelsAroundMidWithCumulativeVolumesAndGridLevels()
    {
        // Tick 0.5; asks at 100, 100.5 and 101 hold 1, 2 and 3; bids at 99.5 and 99 hold 4 and 5.
        var book = new OrderBook(Key, 0.5m,
            new[] { new OrderBookLevel(100, 1), new OrderBookLevel(100.5m, 2), new OrderBookLevel(101, 3) },
            new[] { new OrderBookLevel(99.5m, 4), new OrderBookLevel(99, 5) });
        var range = new TrackRange(100);
        range.SetRange(book.PriceRange);
        range.SetValue(book.MidPrice);
        var levels = new TradeLevelsCollection { TrackRange = range, GridSize = 2 };

        levels.Update(book);

        Assert.Equal(500, levels.Count);
        // Cumulative volume counts outward from the mid: 1 + 2 = 3 at 100.5, the whole 6 ask at
        // 105 beyond the book, 4 + 5 = 9 at 99; MaxTotalVolume is the larger side.
        Assert.Equal((6m, 9m, 9m), (levels.TotalAsksVolume, levels.TotalBidsVolume, levels.MaxTotalVolume));
        Assert.Equal(OrderBookSide.Ask, levels.GetLevel(100).LevelType);
        Assert.Equal(3, levels.GetLevel(100.5m).CumulativeVolume);
        Assert.Equal(6, levels.GetLevel(105).CumulativeVolume);
        Assert.Equal(OrderBookSide.Bid, levels.GetLevel(99.5m).LevelType);
        Assert.Equal(9, levels.GetLevel(99).CumulativeVolume);
        Assert.Equal(0, levels.GetLevel(98).Volume);
        // With GridSize 2, 101 is a grid level and 100.5 is not.
        Assert.True(levels.GetLevel(101).IsGridLevel);
        Assert.False(levels.GetLevel(100.5m).IsGridLevel);
    }

    [Fact]
    public void TapeOpensWithSavedSettingsAndAppliesEveryBufferedTick()
    {
        var range = new TrackRange(10);
        range.SetRange(new InclusiveRange(0, 0, 1));
        range.SetValue(100);
        var updater = new TradeItemsUpdater { TrackRange = range };
        TradeItemsCollection? shown = null;
        using var subscription = updater.SubscribeUpdate(x => shown = x);

        updater.SetSettings(new TradesSettings { UseSegregation = true, DecimalPlaces = 2, ShowConnectorLine = false, ShowAgregateQuantities = true });
        // Update(true) publishes the collection with the settings just set.
        updater.Update(true);

        Assert.Equal((true, 2, false, true), (shown!.UseSegregation, shown.DecimalPlaces, shown.ShowConnectorLine, shown.ShowAggregatedTrades));

        // Ticks that the feed buffers while a flush runs are applied by a later flush, none lost.
        var feed = Task.Run(() =>
        {
            // Every tick has the same moment, price and side, so with aggregation on they all
            // merge into one item whose quantity counts each applied tick.
            for (var i = 0; i < 20_000; i++)
                updater.Update(new Tick(Key, 5, 100, 1, OrderSide.Buy));
        });
        // Flushes race the feed; the last one after it ends applies what remained buffered, so the
        // total is exactly 20000.
        while (!feed.IsCompleted)
            updater.Update(false);
        updater.Update(false);
        Assert.Equal(20_000m, shown.Reverse().First().Quantity);
    }

    [Fact]
    public void SpreadChartAddsSnapshotPerTickOnceItHasPrices()
    {
        var chart = new SpreadChartCollection();
        // Before any best prices are known a tick adds nothing.
        chart.AddTick();
        Assert.Equal(0, chart.Count);

        chart.UpdateBestPrices(new OrderBook(Key, 1, new[] { new OrderBookLevel(101, 1) }, new[] { new OrderBookLevel(99, 1) }));
        // 501 ticks keep 500 snapshots, the newest holding ask 101 and bid 99.
        for (var i = 0; i < 501; i++)
            chart.AddTick();

        Assert.Equal(500, chart.Count);
        Assert.Equal((101m, 99m), (chart.Reverse().First().BestAsk, chart.Reverse().First().BestBid));
    }

    [Fact]
    public void SettingsEditsCascadeThresholdsUpAndAreSavedAtOnce()
    {
        // A fresh folder means the file read below holds only this model's writes.
        var files = new FileServiceManager(TestFolder.Create());
        var root = new CommonSettings();
        root.SetFileService(files.GetFileService("trades.json"));
        var model = new TradesSettingsViewModel();
        model.SetSettings(root);

        model.LargeItemValue = 20;
        model.MiddleItemValue = 10;
        model.SmallItemValue = 5;
        // A middle value below the small one is refused and 10 is kept.
        model.MiddleItemValue = 4;
        Assert.Equal(10, model.MiddleItemValue);

        // Raising small to 15 lifts middle to 15; large is already 20 and stays.
        model.SmallItemValue = 15;
        Assert.Equal((15m, 20m), (model.MiddleItemValue, model.LargeItemValue));
        model.MiddleItemValue = 30;
        Assert.Equal(30, model.LargeItemValue);
        // A chart scale of 20 is brought down to 5.
        model.ChartScale = 20;
        Assert.Equal(5, model.ChartScale);

        // No save is called, so each edit has already written the file.
        var saved = JsonNode.Parse(File.ReadAllText(files.GetFilePath("trades.json")))!.ToJsonString();
        Assert.Contains("\"smallItemValue\":15", saved);
        Assert.Contains("\"largeItemValue\":30", saved);
    }
}
