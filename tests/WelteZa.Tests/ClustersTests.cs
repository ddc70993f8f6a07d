/*
 * Tests how trades become clusters: grouping by time, volume or tick count, and gathering levels
 * by a price step. It also covers the totals behind labels and footers, and how fill options scale
 * and colour a level. One test runs the whole chain from the simulated exchange through the suite
 * view model; the rest feed trades to a ClusterSuite directly, which groups them only when
 * Calculate runs.
 */
using WelteZa.Common;
using WelteZa.Common.Settings;
using WelteZa.Connectors.Common;
using WelteZa.Processing.Clusters;
using WelteZa.Processing.Clusters.Settings.WPF;
using WelteZa.Processing.Clusters.WPF;

namespace WelteZa.Tests;

/// <summary>
/// Tests in this collection run one at a time, because they share the simulated exchange and its
/// prices.
/// </summary>
[Collection("Exchange")]
public class ClustersTests
{
    private static ClusterData Buy(decimal price, decimal quantity, long time = 0) => new(price, quantity, time, true);

    private static ClusterData Sell(decimal price, decimal quantity, long time = 0) => new(price, quantity, time, false);

    private static ClusterSuite Suite(ClusterBasis basis, decimal value, decimal step, params ClusterData[] trades)
    {
        var suite = new ClusterSuite();
        suite.SetBasis(ClusterBasisFactory.Create(basis, value));
        suite.SetLevelStep(step);
        foreach (var trade in trades)
            suite.Enqueue(trade);
        suite.Calculate();
        return suite;
    }

    private static float Factor(ClusterFillOptionType type, HistogramType histogram, IClusterLevel level, ICluster cluster, decimal custom = 1000)
        => new ClusterFillOptionValueSettings { Type = type, HistogramType = histogram, CustomHistogramMax = custom }.GetScaleFactor(level, cluster);

    [Fact]
    public void ConnectorTradesFormClustersByBasisWithLevelValuesLabelsAndFooters()
    {
        var exchange = SimExchange.Connector;
        var key = SimExchange.Key(ExchangeType.SpotSmartX, "ETHUSDT");
        exchange.SetPrice(key, 2000);
        var ladder = new TrackRange(10);
        // The ladder has ten rows at a step of 0.05 around 2000. The top row is 2000.25, as the
        // later move to 2001 giving 2001.25 shows, so row 5 is 2000.00.
        ladder.SetRange(new InclusiveRange(0, 0, 0.05m));
        ladder.SetValue(2000);

        using var suite = new ClusterSuiteViewModel { TrackRange = ladder };
        suite.SetSettings(new CommonSettings());
        suite.SetBasis(ClusterBasis.Ticks, 3);

        // A rejected basis keeps the one set and leaves the chart's lock free for the next caller.
        Assert.Throws<ClusterException>(() => suite.SetBasis(ClusterBasis.Volume, 0));
        var other = new Thread(() => suite.SetBasis(ClusterBasis.Ticks, 3)) { IsBackground = true };
        other.Start();
        // The second thread can finish within five seconds only if the failed call released the
        // lock.
        Assert.True(other.Join(TimeSpan.FromSeconds(5)));
        suite.SetInstrumentKey(key);
        var ticks = new List<ITick>();
        using (exchange.SubscribeAggTrades(key, ticks.Add))
        {
            foreach (var price in new[] { 2000.03m, 2000.07m, 2000.01m, 2000.12m, 1999.98m, 2000.04m, 2000.1m })
                exchange.SetPrice(key, price);

            // The suite subscribed first, so it has each trade before the list has it.
            SimExchange.Eventually(() => Assert.Equal(7, ticks.Count));
        }

        var updater = suite.Updater;
        Assert.True(updater.IsReady);
        // Seven trades in groups of three make clusters of 3, 3 and 1.
        Assert.Equal(3, updater.ClustersCount);
        updater.SetLevelsCount(0);

        // Index 0 is the newest cluster; the oldest holds the first three trades.
        updater.LoadCluster(0);
        Assert.Equal(1, updater.Cluster.Trades.Total);
        updater.LoadCluster(2);
        var cluster = updater.Cluster;
        var levels = updater.GetLevels().ToList();
        Assert.Equal(10, levels.Count);
        // The oldest cluster's trades are 2000.03, 2000.07 and 2000.01. They fall on levels 2000
        // and 2000.05, which are rows 5 and 4 when counted from the top; the other eight rows are
        // null.
        Assert.Equal(new[] { 2000.05m, 2000m }, levels.Where(x => x != null).Select(x => x.Price));

        var (q0, q1, q2) = (ticks[0].Quantity, ticks[1].Quantity, ticks[2].Quantity);
        var level = levels[5];
        // The first and third trades are a buy and a sell on level 2000. The second trade is a buy
        // on 2000.05, as the buy percent below also counts it.
        Assert.Equal((q0, q2, 2), (level.Volumes.BuyVolume, level.Volumes.SellVolume, level.Trades.Total));
        var volumes = new[] { q0 + q2, q1 };
        // LevelMax divides the level's volume by the largest level volume in the cluster and
        // rounds to two places.
        Assert.Equal((float)Math.Round((q0 + q2) / volumes.Max(), 2), Factor(ClusterFillOptionType.Volume, HistogramType.LevelMax, level, cluster));

        // The values the labels and the footer show.
        Assert.Equal((3, 0.06m, q0 + q1 + q2), (cluster.Trades.Total, cluster.Range.Delta, cluster.Volumes.Total));
        Assert.Equal(Math.Round((q0 + q1) * 100 / (q0 + q1 + q2), MidpointRounding.AwayFromZero), cluster.Volumes.BuyPercent);
        Assert.Equal((ticks[0].EventTime, ticks[2].EventTime), (cluster.Time.StartRange, cluster.Time.LastTime));

        // While the level counts match, the rows follow the ladder as it moves.
        ladder.SetValue(2001);
        Assert.Equal(2001.25m, updater.TrackRange.TopValue);

        // Past the oldest cluster there is none, and every row stays empty.
        updater.LoadCluster(3);
        Assert.Null(updater.Cluster);
        Assert.All(updater.GetLevels(), Assert.Null);
    }

    [Fact]
    public void EachBasisClosesItsClustersAtTheBoundary()
    {
        // A 60-second basis cuts at multiples of 60,000 ms. The trade at 59,999 stays in the first
        // cluster, and the one at 60,000 opens the second, which starts at that boundary.
        var byTime = Suite(ClusterBasis.Time, 60, 1, Buy(100, 1, 59_999), Buy(100, 1, 60_000), Sell(100, 1, 119_999), Buy(100, 1, 120_000));
        Assert.Equal(new long[] { 0, 60_000, 120_000 }, Enumerable.Range(0, byTime.ClustersCount).Select(i => byTime[i]!.Time.StartRange));
        Assert.Equal(2, byTime[1]!.Trades.Total);

        // The trade that reaches or passes the volume stays whole in its cluster.
        var byVolume = Suite(ClusterBasis.Volume, 2, 1, Buy(100, 1.5m), Buy(100, 0.5m), Buy(100, 1), Sell(100, 5), Buy(100, 1));
        // 1.5 plus 0.5 closes a cluster at exactly 2. Then 1 plus the sell of 5 passes 2, giving
        // 6. The last trade is left on its own.
        Assert.Equal(new[] { 2m, 6m, 1m }, Enumerable.Range(0, byVolume.ClustersCount).Select(i => byVolume[i]!.Volumes.Total));

        var trades = Enumerable.Range(0, 5).Select(i => Buy(100, 1, i * 10_000L)).ToArray();
        var byTicks = Suite(ClusterBasis.Ticks, 2, 1, trades);
        Assert.Equal(new[] { 2, 2, 1 }, Enumerable.Range(0, byTicks.ClustersCount).Select(i => byTicks[i]!.Trades.Total));
        // The second cluster opens with the third trade, at 20,000 ms.
        Assert.Equal(20_000, byTicks[1]!.Time.StartRange);

        // A new basis regroups every trade so far.
        byTicks.SetBasis(ClusterBasisFactory.Create(ClusterBasis.Ticks, 5));
        Assert.Equal(1, byTicks.ClustersCount);
        // Five trades now fit in one cluster, so index 1 gives null rather than throwing.
        Assert.Null(byTicks[1]);

        Assert.Throws<ClusterException>(() => ClusterBasisFactory.Create(ClusterBasis.Volume, 0));
        Assert.Throws<ClusterException>(() => ClusterBasisFactory.Create((ClusterBasis)9, 1));
    }

    [Fact]
    public void LevelsGatherTradesByTheLadderStep()
    {
        var suite = new ClusterSuite();
        suite.Enqueue(Buy(100.04m, 1, 0));
        suite.Calculate();
        // Without a level step nothing is grouped, yet the trade is held: its buy of 1 at 100.04
        // shows up on level 100 below.
        Assert.Equal(0, suite.ClustersCount);

        suite.SetLevelStep(0.05m);
        foreach (var trade in new[] { Sell(100m, 3, 400), Buy(99.99m, 2, 900), Buy(100.05m, 1, 1000), Buy(100.02m, 0.25m, 2500) })
            suite.Enqueue(trade);
        suite.Calculate();

        var cluster = suite[0]!;
        var level = cluster.Levels[100m]!;
        // Level 100 holds the trades at 100.04, 100 and 100.02. Buys are 1 + 0.25, against the
        // sell of 3, so the delta is -1.75. Its duration runs from 0 to 2500.
        Assert.Equal((1.25m, 3m, -1.75m, 3), (level.Volumes.BuyVolume, level.Volumes.SellVolume, level.Volumes.DeltaVolume, level.Trades.Total));
        Assert.Equal((2500L, 2), (level.Time.Duration, level.IntensityTotal));
        // Prices round down to the step, so 99.99 lands on 99.95.
        Assert.Equal(99.95m, cluster.Levels[99.95m]!.Price);
        Assert.Null(cluster.Levels[100.1m]);
        Assert.Equal((100m, 100m), (cluster.Levels.OpenLevel.Price, cluster.Levels.CloseLevel.Price));
        Assert.Equal((3, 2, 1), (cluster.Intensity.Total, cluster.Intensity.BuyCount, cluster.Intensity.SellCount));
        Assert.Equal((4.25m, 3, 2500L), (cluster.Levels.Max.Volume, cluster.Levels.Max.TradesCount, cluster.Levels.Max.TimeDuration));
        // The largest delta is compared by size, so +2 on 99.95 beats -1.75 on 100.
        Assert.Equal(2, cluster.Levels.MaxVolumeDelta);

        // A level whose delta shrinks no longer gives the largest.
        suite.Enqueue(Sell(99.96m, 2, 3000));
        suite.Calculate();
        // Selling 2 at 99.96 takes level 99.95 to a delta of 0. That leaves level 100's -1.75 as
        // the largest, counted as 1.75.
        Assert.Equal(1.75m, suite[0]!.Levels.MaxVolumeDelta);

        // A new step regroups the levels.
        suite.SetLevelStep(1);
        suite.Calculate();
        // At step 1, the trades at 100.04, 100, 100.05 and 100.02 go to level 100, and those at
        // 99.99 and 99.96 go to level 99.
        Assert.Equal((4, 2), (suite[0]!.Levels[100]!.Trades.Total, suite[0]!.Levels[99]!.Trades.Total));
    }

    [Fact]
    public void ClusterTotalsBehindTheLabels()
    {
        var cluster = Suite(ClusterBasis.Ticks, 10, 1, Buy(100, 1.000m, 1000), Buy(101.5m, 0.125m, 4000), Sell(99.25m, 1.875m, 2500))[0]!;

        // Buys are 1.125 of 3, which is 37.5% and rounds away from zero to 38. Sells are 62.5%,
        // giving 63, and the delta is -25.
        Assert.Equal((38m, 63m, -25m), (cluster.Volumes.BuyPercent, cluster.Volumes.SellPercent, cluster.Volumes.DeltaPercent));
        Assert.Equal((1m, 3), (cluster.Volumes.AvgVolume, cluster.Volumes.DecimalPlaces));
        Assert.Equal(2.25m, cluster.Range.Delta);
        // LastTime is the latest time, 4000, not the time of the last trade enqueued, 2500.
        // Duration spans 1000 to 4000.
        Assert.Equal((1000L, 4000L, 3000L), (cluster.Time.StartTime, cluster.Time.LastTime, cluster.Time.Duration));
    }

    [Fact]
    public void FillOptionValuesScaleByHistogramAndColourBySide()
    {
        var cluster = Suite(ClusterBasis.Ticks, 10, 1, Buy(100, 2), Buy(102, 0.5m), Sell(101, 1), Buy(101, 3))[0]!;
        var (low, mid, high) = (cluster.Levels[100]!, cluster.Levels[101]!, cluster.Levels[102]!);

        // ClusterMax scales by the cluster's total volume of 6.5, so the 2 at level 100 gives
        // 0.31. CustomMax 1 caps 2 over 1 at 1, and None gives 0.
        Assert.Equal(0.31f, Factor(ClusterFillOptionType.Volume, HistogramType.ClusterMax, low, cluster));
        Assert.Equal(1f, Factor(ClusterFillOptionType.Volume, HistogramType.CustomMax, low, cluster, custom: 1));
        Assert.Equal(0f, Factor(ClusterFillOptionType.Volume, HistogramType.None, low, cluster));
        // A level's delta is scaled against the cluster's volume, not its net delta: 2 of 6.5.
        Assert.Equal(0.31f, Factor(ClusterFillOptionType.VolumeDelta, HistogramType.ClusterMax, mid, cluster));

        // The price column fills the open-to-close body in the cluster's direction.
        var price = new ClusterFillOptionValueSettings { Type = ClusterFillOptionType.Price };
        // The open at 100 and close at 101 make an up body. So levels 100 and 101 fill, 102 does
        // not, and the format is Buy.
        Assert.Equal((1f, 1f, 0f), (price.GetScaleFactor(low, cluster), price.GetScaleFactor(mid, cluster), price.GetScaleFactor(high, cluster)));
        Assert.Equal(ScaleFormat.Buy, price.GetScaleFormat(high, cluster));

        var delta = new ClusterFillOptionValueSettings { Type = ClusterFillOptionType.VolumeDelta };
        var sells = Suite(ClusterBasis.Ticks, 10, 1, Sell(100, 1), Buy(100, 1), Sell(99, 1))[0]!;
        // Level 100 has a buy and a sell of 1 each, a delta of 0, so it is Neutral. TradesSell is
        // Sell even on level 100 of the first cluster, which holds only a buy.
        Assert.Equal((ScaleFormat.Neutral, ScaleFormat.Sell), (delta.GetScaleFormat(sells.Levels[100]!, sells), delta.GetScaleFormat(sells.Levels[99]!, sells)));
        Assert.Equal(ScaleFormat.Sell, new ClusterFillOptionValueSettings { Type = ClusterFillOptionType.TradesSell }.GetScaleFormat(low, cluster));
    }
}
