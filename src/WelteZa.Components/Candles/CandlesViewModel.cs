using WelteZa.Common.Settings;
using WelteZa.Components.Basis;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager.WPF;
using WelteZa.Processing.Clusters;
using WelteZa.UI.Kit;

namespace WelteZa.Components.Candles;

/// <summary>
/// Candles of one instrument built from its trades: a candle closes by the basis, on the clock,
/// at a volume or at a count of trades. A change of basis starts the chart anew.
/// </summary>
public class CandlesViewModel : InstrumentViewModel, IHasSettings
{
    private const int MaxCandles = 200;

    public CandlesViewModel()
    {
        AttachDispose(Settings = new CandlesSettingsViewModel());
        AttachDispose(Basis = new BasisViewModel());
        AttachDispose(Basis.OnChanged(_ => Dispatch(Candles.Clear)));
    }

    public CandlesSettingsViewModel Settings { get; }

    public BasisViewModel Basis { get; }

    /// <summary>
    /// The last candles, oldest first; the last one is still open.
    /// </summary>
    public ExObservableList<Candle> Candles { get; } = new();

    public void SetSettings(CommonSettings section)
    {
        Settings.SetSettings(section.GetOrCreate<CandlesSettings>());
        Basis.SetSettings(section);
    }

    protected override void OnInstrumentChanged(IInstrumentKey instrumentKey)
    {
        Basis.SetInstrumentKey(instrumentKey);
        Dispatch(Candles.Clear);
    }

    protected override IDisposable Subscribe() => Consumer.SubscribeAggTrades(tick => Dispatch(() => Add(tick)));

    private void Add(ITick tick)
    {
        var last = Candles.Count > 0 ? Candles[^1] : null;
        if (last != null && !IsNext(last, tick.EventTime))
        {
            Candles[^1] = last.Add(tick.Price, tick.Quantity);
            return;
        }

        Candles.Add(new Candle(tick.EventTime, tick.Price, tick.Price, tick.Price, tick.Price, tick.Quantity, 1));
        if (Candles.Count > MaxCandles)
            Candles.RemoveAt(0);
    }

    private bool IsNext(Candle candle, long time) => Basis.Type switch
    {
        ClusterBasis.Time => Period(time) != Period(candle.Time),
        ClusterBasis.Volume => candle.Volume >= Basis.Value,
        _ => candle.Trades >= Basis.Value,
    };

    /// <summary>
    /// Time candles follow the clock: a 60 s basis opens them at 12:00:00, 12:01:00 and so on.
    /// </summary>
    private long Period(long time) => time / Math.Max(1, (long)(Basis.Value * 1000));
}
