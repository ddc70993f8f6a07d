namespace WelteZa.TradingTab;

/// <summary>
/// A panel that groups price levels by the multiplicator of the order book panel.
/// </summary>
public interface IHasMultiplicator
{
    void SetMultiplicator(int multiplicator);
}
