using WelteZa.Common;

namespace WelteZa.TradingTab;

/// <summary>
/// A panel that follows the price ladder of the order book panel.
/// </summary>
public interface IHasTrackRange
{
    ITrackRange TrackRange { get; set; }
}
