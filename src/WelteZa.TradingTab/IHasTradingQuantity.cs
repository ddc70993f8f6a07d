namespace WelteZa.TradingTab;

/// <summary>
/// A panel that trades with the lot chosen in the tab.
/// </summary>
public interface IHasTradingQuantity
{
    decimal TradingQuantity { get; set; }
}
