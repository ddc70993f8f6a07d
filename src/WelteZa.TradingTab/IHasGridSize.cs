namespace WelteZa.TradingTab;

/// <summary>
/// A panel that draws grid lines every GridSize levels, as the order book settings set.
/// </summary>
public interface IHasGridSize
{
    int GridSize { get; set; }
}
