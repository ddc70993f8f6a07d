/*
 * Holds a scale format and a numeric scale, compared by value.
 */
namespace WelteZa.Processing.Clusters.WPF;

public readonly record struct ScaleFactor(ScaleFormat format, double scale)
{
    /// <summary>
    /// Initialized from the matching positional constructor parameter.
    /// </summary>
    public ScaleFormat format { get; init; } = format;

    public double scale { get; init; } = scale;
}
