using System;
using System.Collections.Concurrent;
using System.Linq;
using WelteZa.Common;

namespace WelteZa.Processing.Clusters
{
    /// <summary>
    /// One cluster: the trades of one basis interval, by price level.
    /// </summary>
    public interface ICluster
    {
        ClusterLevels Levels { get; }

        ClusterTrades Trades { get; }

        ClusterRange Range { get; }

        ClusterIntensity Intensity { get; }

        ClusterVolumes Volumes { get; }

        ClusterTime Time { get; }
    }

    /// <summary>
    /// The trades of one price level of a cluster.
    /// </summary>
    public interface IClusterLevel
    {
        decimal Price { get; }

        int IntensityTotal { get; }

        int IntensityBuy { get; }

        int IntensitySell { get; }

        ClusterTime Time { get; }

        ClusterTrades Trades { get; }

        ClusterVolumes Volumes { get; }
    }

    internal sealed class Cluster : ICluster
    {
        public Cluster(long startRange)
        {
            Time.StartRange = startRange;
        }

        public ClusterLevels Levels { get; } = new();

        public ClusterTrades Trades { get; } = new();

        public ClusterRange Range { get; } = new();

        public ClusterIntensity Intensity { get; } = new();

        public ClusterVolumes Volumes { get; } = new();

        public ClusterTime Time { get; } = new();

        /// <summary>
        /// The trade goes to the level of its price rounded down to the step, as the ladder's
        /// levels are.
        /// </summary>
        internal void Add(ClusterData data, decimal levelStep)
        {
            Trades.Add(data.IsBuy);
            Intensity.Add(data);
            Volumes.Add(data);
            Time.Add(data.Time);
            Range.Add(data.Price);
            Levels.Add(data, data.Price.RoundToStep(levelStep, false));
        }
    }

    internal sealed class ClusterLevel(decimal price) : IClusterLevel
    {
        private readonly ClusterIntensity intensity = new();

        public decimal Price { get; } = price;

        public int IntensityTotal => intensity.Total;

        public int IntensityBuy => intensity.BuyCount;

        public int IntensitySell => intensity.SellCount;

        public ClusterTime Time { get; } = new();

        public ClusterTrades Trades { get; } = new();

        public ClusterVolumes Volumes { get; } = new();

        internal void Add(ClusterData data)
        {
            Trades.Add(data.IsBuy);
            intensity.Add(data);
            Volumes.Add(data);
            Time.Add(data.Time);
        }
    }

    /// <summary>
    /// The levels of a cluster by price; a price with no trades gives null.
    /// </summary>
    public sealed class ClusterLevels
    {
        private readonly ConcurrentDictionary<decimal, ClusterLevel> levels = new();

        public IClusterLevel? this[decimal price] => levels.TryGetValue(price, out var level) ? level : null;

        /// <summary>The level of the cluster's first trade.</summary>
        public IClusterLevel OpenLevel { get; private set; } = null!;

        /// <summary>The level of the cluster's last trade.</summary>
        public IClusterLevel CloseLevel { get; private set; } = null!;

        /// <summary>The largest value of each kind over the levels.</summary>
        public ClusterLevelsMax Max { get; } = new();

        /// <summary>The largest delta over the levels, buy or sell side alike.</summary>
        public decimal MaxVolumeDelta { get; private set; }

        internal void Add(ClusterData data, decimal price)
        {
            var level = levels.GetOrAdd(price, x => new ClusterLevel(x));
            level.Add(data);

            OpenLevel ??= level;
            CloseLevel = level;
            Max.Add(level);

            // A level's delta can shrink, so its maximum is taken over all levels again.
            MaxVolumeDelta = levels.Values.Max(x => Math.Abs(x.Volumes.DeltaVolume));
        }
    }

    /// <summary>
    /// Each value only grows with a level's trades, so the largest seen is the largest there is.
    /// </summary>
    public sealed class ClusterLevelsMax
    {
        public int Intensity { get; private set; }

        public int IntensityBuy { get; private set; }

        public int IntensitySell { get; private set; }

        public long TimeDuration { get; private set; }

        public int TradesCount { get; private set; }

        public int TradesBuy { get; private set; }

        public int TradesSell { get; private set; }

        public decimal Volume { get; private set; }

        public decimal VolumeBuy { get; private set; }

        public decimal VolumeSell { get; private set; }

        internal void Add(IClusterLevel level)
        {
            Intensity = Math.Max(Intensity, level.IntensityTotal);
            IntensityBuy = Math.Max(IntensityBuy, level.IntensityBuy);
            IntensitySell = Math.Max(IntensitySell, level.IntensitySell);
            TimeDuration = Math.Max(TimeDuration, level.Time.Duration);
            TradesCount = Math.Max(TradesCount, level.Trades.Total);
            TradesBuy = Math.Max(TradesBuy, level.Trades.BuyCount);
            TradesSell = Math.Max(TradesSell, level.Trades.SellCount);
            Volume = Math.Max(Volume, level.Volumes.Total);
            VolumeBuy = Math.Max(VolumeBuy, level.Volumes.BuyVolume);
            VolumeSell = Math.Max(VolumeSell, level.Volumes.SellVolume);
        }
    }

    public sealed class ClusterTrades
    {
        public int Total => BuyCount + SellCount;

        public int BuyCount { get; private set; }

        public int SellCount { get; private set; }

        internal void Add(bool isBuy)
        {
            if (isBuy)
                BuyCount++;
            else
                SellCount++;
        }
    }

    /// <summary>
    /// Intensity is the most trades within one clock second: all, buys and sells, each taken on
    /// its own.
    /// </summary>
    public sealed class ClusterIntensity
    {
        private long second = long.MinValue;
        private int total;
        private int buy;
        private int sell;

        public int Total { get; private set; }

        public int BuyCount { get; private set; }

        public int SellCount { get; private set; }

        internal void Add(ClusterData data)
        {
            if (data.Time / 1000 != second)
            {
                second = data.Time / 1000;
                total = buy = sell = 0;
            }

            Total = Math.Max(Total, ++total);
            if (data.IsBuy)
                BuyCount = Math.Max(BuyCount, ++buy);
            else
                SellCount = Math.Max(SellCount, ++sell);
        }
    }

    public sealed class ClusterVolumes
    {
        private int count;

        public decimal Total => BuyVolume + SellVolume;

        public decimal BuyVolume { get; private set; }

        public decimal SellVolume { get; private set; }

        public decimal DeltaVolume => BuyVolume - SellVolume;

        /// <summary>Whole percents of the total: 1 of 3 gives 33.</summary>
        public decimal BuyPercent => Percent(BuyVolume);

        public decimal SellPercent => Percent(SellVolume);

        public decimal DeltaPercent => Percent(DeltaVolume);

        /// <summary>The volume per trade.</summary>
        public decimal AvgVolume => count == 0 ? 0 : Total / count;

        /// <summary>The most decimal places of the trades' quantities.</summary>
        public int DecimalPlaces { get; private set; }

        internal void Add(ClusterData data)
        {
            count++;
            if (data.IsBuy)
                BuyVolume += data.Quantity;
            else
                SellVolume += data.Quantity;

            DecimalPlaces = Math.Max(DecimalPlaces, data.Quantity.Normalize().Scale);
        }

        private decimal Percent(decimal value) => Total == 0 ? 0 : Math.Round(value * 100 / Total, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// Unix milliseconds: the first and last trade, and the start of the basis range.
    /// </summary>
    public sealed class ClusterTime
    {
        private bool started;

        public long StartRange { get; internal set; }

        public long StartTime { get; private set; }

        public long LastTime { get; private set; }

        public long Duration => LastTime - StartTime;

        internal void Add(long time)
        {
            StartTime = started ? Math.Min(StartTime, time) : time;
            LastTime = started ? Math.Max(LastTime, time) : time;
            started = true;
        }
    }

    public sealed class ClusterRange
    {
        private decimal low = decimal.MaxValue;
        private decimal high = decimal.MinValue;

        /// <summary>The distance between the highest and the lowest price.</summary>
        public decimal Delta => high - low;

        internal void Add(decimal price)
        {
            low = Math.Min(low, price);
            high = Math.Max(high, price);
        }
    }
}
