using System.Collections.Concurrent;
using System.Collections.Generic;

namespace WelteZa.Processing.Clusters
{
    /// <summary>
    /// The clusters of one instrument, oldest first.
    /// </summary>
    public interface IClusterSuite
    {
        int ClustersCount { get; }

        /// <summary>The cluster at the index, or null where there is none.</summary>
        ICluster? this[int index] { get; }

        /// <summary>Regroups all trades so far by the new basis.</summary>
        void SetBasis(IClusterBasis basis);

        /// <summary>The price step of the levels; a new step regroups the levels at the next calculation.</summary>
        void SetLevelStep(decimal step);

        /// <summary>Queues a trade; it joins the clusters at the next calculation.</summary>
        void Enqueue(ClusterData data);

        /// <summary>Adds the queued trades to the clusters; nothing happens before a level step is set.</summary>
        void Calculate();
    }

    /// <summary>
    /// Keeps every trade, so a new basis or level step rebuilds the clusters from the start. The
    /// basis is a one-minute time basis until one is set.
    /// </summary>
    public sealed class ClusterSuite : IClusterSuite
    {
        private readonly object sync = new();
        private readonly ConcurrentQueue<ClusterData> queue = new();
        private readonly List<ClusterData> trades = new();
        private readonly List<Cluster> clusters = new();
        private IClusterBasis basis = ClusterBasisFactory.Create(ClusterBasis.Time, 60);
        private decimal levelStep;
        private bool rebuild;

        public int ClustersCount
        {
            get
            {
                lock (sync)
                    return clusters.Count;
            }
        }

        public ICluster? this[int index]
        {
            get
            {
                lock (sync)
                    return index >= 0 && index < clusters.Count ? clusters[index] : null;
            }
        }

        public void SetBasis(IClusterBasis basis)
        {
            lock (sync)
            {
                this.basis = basis;
                rebuild = true;
            }

            Calculate();
        }

        public void SetLevelStep(decimal step)
        {
            lock (sync)
            {
                if (step != levelStep)
                {
                    levelStep = step;
                    rebuild = true;
                }
            }
        }

        public void Enqueue(ClusterData data) => queue.Enqueue(data);

        public void Calculate()
        {
            lock (sync)
            {
                if (levelStep == 0)
                    return;

                if (rebuild)
                {
                    rebuild = false;
                    clusters.Clear();
                    trades.ForEach(Add);
                }

                while (queue.TryDequeue(out var data))
                {
                    trades.Add(data);
                    Add(data);
                }
            }
        }

        private void Add(ClusterData data)
        {
            var cluster = clusters.Count > 0 ? clusters[^1] : null;
            if (cluster is null || basis.IsNext(cluster, data))
            {
                cluster = new Cluster(basis.GetStartRange(data));
                clusters.Add(cluster);
            }

            cluster.Add(data, levelStep);
        }
    }
}
