/*
 * Declares enums for cluster label kinds, volume kinds and histogram modes, all numbered
 * implicitly from zero.
 */
namespace WelteZa.Processing.Clusters.Settings.WPF
{
    /// <summary>
    /// Backed by byte, so members 0 to 8 each fit in one byte.
    /// </summary>
    public enum ClusterLabelType : byte
    {
        FormationTime,
        TradesCount,
        PriceRange,
        Intensity,
        TotalVolumes,
        AverageVolumes,
        BuyVolumes,
        SellVolumes,
        DeltaVolumes
    }

    public enum ClusterVolumeType
    {
        TotalVolumes,
        AverageVolumes,
        BuyVolumes,
        SellVolumes,
        DeltaVolumes
    }

    public enum HistogramType
    {
        /// <summary>
        /// None is member 0, so a default HistogramType is None.
        /// </summary>
        None,
        LevelMax,
        ClusterMax,
        CustomMax
    }
}
