/*
 * One ladder level: its book volume, the volume summed from the mid outward on its side, and
 * whether it marks the grid.
 */
using System.Diagnostics;
using WelteZa.Connectors.Common;

namespace WelteZa.Components.Trades;

[DebuggerDisplay("Level={Price}, Volume={Volume}, LevelType={LevelType}")]
internal class TradeLevel
{
    public decimal Price { get; init; }

    public decimal Volume { get; init; }

    public decimal CumulativeVolume { get; init; }

    public OrderBookSide LevelType { get; init; }

    public bool IsGridLevel { get; internal set; }
}
