using System;

namespace WelteZa.Processing.Clusters
{
    /// <summary>
    /// One trade of the connector's aggregated trades: time in Unix milliseconds.
    /// </summary>
    public readonly record struct ClusterData(decimal Price, decimal Quantity, long Time, bool IsBuy);

    /// <summary>
    /// Decides where one cluster ends and the next begins.
    /// </summary>
    public interface IClusterBasis
    {
        /// <summary>True when the trade no longer belongs to the cluster and opens a new one.</summary>
        bool IsNext(ICluster cluster, ClusterData data);

        /// <summary>The start of the range that a cluster opened by the trade covers.</summary>
        long GetStartRange(ClusterData data);
    }

    public class ClusterException : Exception
    {
        public ClusterException(string message) : base(message)
        {
        }
    }

    public static class ClusterBasisFactory
    {
        /// <summary>
        /// Time takes the value in seconds, Volume in the instrument's quantity, Ticks as a count
        /// of trades. A value of zero or less closes no cluster and is refused.
        /// </summary>
        public static IClusterBasis Create(ClusterBasis basis, decimal value)
        {
            if (value <= 0)
                throw new ClusterException($"Basis value '{value}' must be above zero");

            return basis switch
            {
                ClusterBasis.Time => new TimeBasis(value * 1000),
                ClusterBasis.Volume => new VolumeBasis(value),
                ClusterBasis.Ticks => new TicksBasis(value),
                _ => throw new ClusterException($"Basis '{basis}' is not supported"),
            };
        }

        /// <summary>
        /// Clusters follow the clock: a 60 s basis starts them at 12:00:00, 12:01:00 and so on.
        /// </summary>
        private sealed class TimeBasis(decimal period) : IClusterBasis
        {
            public bool IsNext(ICluster cluster, ClusterData data) => GetStartRange(data) != cluster.Time.StartRange;

            public long GetStartRange(ClusterData data) => (long)(Math.Floor(data.Time / period) * period);
        }

        /// <summary>
        /// The trade that fills the cluster stays in it whole; the next trade opens a new one.
        /// </summary>
        private sealed class VolumeBasis(decimal volume) : IClusterBasis
        {
            public bool IsNext(ICluster cluster, ClusterData data) => cluster.Volumes.Total >= volume;

            public long GetStartRange(ClusterData data) => data.Time;
        }

        private sealed class TicksBasis(decimal count) : IClusterBasis
        {
            public bool IsNext(ICluster cluster, ClusterData data) => cluster.Trades.Total >= count;

            public long GetStartRange(ClusterData data) => data.Time;
        }
    }
}
