namespace WelteZa.Components.Candles;

/// <summary>
/// One candle: its first trade's time (Unix milliseconds), prices, volume and trades count.
/// </summary>
public sealed record Candle(long Time, decimal Open, decimal High, decimal Low, decimal Close, decimal Volume, int Trades)
{
    public DateTime OpenTime => DateTimeOffset.FromUnixTimeMilliseconds(Time).LocalDateTime;

    public Candle Add(decimal price, decimal quantity)
        => this with { High = Math.Max(High, price), Low = Math.Min(Low, price), Close = price, Volume = Volume + quantity, Trades = Trades + 1 };
}
