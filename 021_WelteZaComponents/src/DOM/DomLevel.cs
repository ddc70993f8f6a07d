namespace WelteZa.Components.DOM;

/// <summary>
/// One row of the order book ladder.
/// </summary>
public sealed record DomLevel(decimal Price, decimal AskVolume, decimal BidVolume);
