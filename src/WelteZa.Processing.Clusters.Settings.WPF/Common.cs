/*
 * Declares two plain enums, ClusterFillOptionType with twelve members and ClusterGridAlignment
 * with three, numbered implicitly from zero.
 */
namespace WelteZa.Processing.Clusters.Settings.WPF
{
    public enum ClusterFillOptionType
    {
        Intensity,
        IntensityBuy,
        IntensitySell,
        Price,
        TimeDuration,
        TradesCount,
        TradesBuy,
        TradesSell,
        Volume,
        VolumeDelta,
        VolumeBuy,
        VolumeSell
    }

    public enum ClusterGridAlignment
    {
        /// <summary>
        /// Center is member 0, so a default ClusterGridAlignment value is Center.
        /// </summary>
        Center,
        Top,
        Bottom
    }
}
