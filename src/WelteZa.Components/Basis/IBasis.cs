using WelteZa.Processing.Clusters;

namespace WelteZa.Components.Basis;

/// <summary>
/// What closes a cluster or a candle: a time in seconds, a volume, or a count of trades.
/// </summary>
public interface IBasis
{
    ClusterBasis Type { get; }

    decimal Value { get; }
}
