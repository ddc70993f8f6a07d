namespace WelteZa.Components.DOM;

/// <summary>
/// One row of the order book ladder; OrdersVolume is what the user's active orders hold at it.
/// </summary>
public sealed record DomLevel(decimal Price, decimal AskVolume, decimal BidVolume, decimal OrdersVolume);
