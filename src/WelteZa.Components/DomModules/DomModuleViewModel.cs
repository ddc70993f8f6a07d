/*
 * Keeps per-price values fed by a subclass through Add or Replace and turns them into a list of
 * ladder levels that follows a shared track range. Writes happen under a lock on the value map and
 * only schedule a Refresh through Dispatch. Changes to the track range or to the module's settings
 * also schedule one, while setting TrackRange or GridSize refreshes at once.
 */
using WelteZa.Common;
using WelteZa.Common.Settings;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager.WPF;

namespace WelteZa.Components.DomModules;

/// <summary>
/// A column beside the order book: one value a price, summed over each level of the track range
/// that the order book panel shares.
/// </summary>
public abstract class DomModuleViewModel : InstrumentViewModel, IHasSettings
{
    private readonly Dictionary<decimal, decimal> values = new();
    private IReadOnlyList<DomModuleLevel> levels = Array.Empty<DomModuleLevel>();
    private ITrackRange? trackRange;
    private IDisposable? trackRangeSubscription;
    private int gridSize;
    private int multiplicator = 1;
    private decimal tradingQuantity;
    private int tradingLimitOffset;
    private double fontSize = 12;

    protected DomModuleViewModel()
    {
        // Attached for disposal with this object; its callback dispatches a Refresh.
        AttachDispose(Settings = new DomModuleSettingsViewModel(() => Dispatch(Refresh)));
    }

    public DomModuleSettingsViewModel Settings { get; }

    public IReadOnlyList<DomModuleLevel> Levels
    {
        get => levels;
        private set => SetProperty(ref levels, value);
    }

    public ITrackRange? TrackRange
    {
        get => trackRange;
        set
        {
            // The old subscription is dropped first so a replaced range no longer triggers
            // refreshes of this module.
            trackRangeSubscription?.Dispose();
            trackRange = value;
            trackRangeSubscription = value?.Changed(() => Dispatch(Refresh));
            Refresh();
        }
    }

    public int GridSize
    {
        get => gridSize;
        set
        {
            if (SetProperty(ref gridSize, value))
                Refresh();
        }
    }

    /// <summary>
    /// Price steps per level of the ladder.
    /// </summary>
    public int Multiplicator
    {
        get => multiplicator;
        // Values below 1 are clamped to 1.
        set => SetProperty(ref multiplicator, Math.Max(1, value));
    }

    public decimal TradingQuantity
    {
        get => tradingQuantity;
        set => SetProperty(ref tradingQuantity, value);
    }

    /// <summary>
    /// Price steps between the stop and the limit price of a stop-limit order.
    /// </summary>
    public int TradingLimitOffset
    {
        get => tradingLimitOffset;
        set => SetProperty(ref tradingLimitOffset, value);
    }

    public double FontSize
    {
        get => fontSize;
        set => SetProperty(ref fontSize, value);
    }

    public void SetSettings(CommonSettings section) => Settings.SetSettings(section.GetOrCreate<DomModuleSettings>());

    public override void Dispose()
    {
        trackRangeSubscription?.Dispose();
        base.Dispose();
    }

    /// <summary>
    /// Adds to the value at the price.
    /// </summary>
    protected void Add(decimal price, decimal value)
    {
        lock (values)
            values[price] = values.GetValueOrDefault(price) + value;

        Dispatch(Refresh);
    }

    /// <summary>
    /// Replaces all values.
    /// </summary>
    protected void Replace(IEnumerable<KeyValuePair<decimal, decimal>> items)
    {
        lock (values)
        {
            values.Clear();
            foreach (var (price, value) in items)
                values[price] = value;
        }

        Dispatch(Refresh);
    }

    /// <summary>
    /// Switching instruments clears all stored values, so prices of the old instrument don't show
    /// on the new ladder.
    /// </summary>
    protected override void OnInstrumentChanged(IInstrumentKey instrumentKey) => Replace(Array.Empty<KeyValuePair<decimal, decimal>>());

    private void Refresh()
    {
        var range = trackRange;
        if (range == null || !range.IsCalculated)
        {
            Levels = Array.Empty<DomModuleLevel>();
            return;
        }

        Dictionary<decimal, decimal> byLevel;
        lock (values)
        {
            // Each stored price is floored to its level's price and the values are summed; with a
            // step of 0.5, prices 100.2 and 100.4 both fall into level 100.0.
            byLevel = values.GroupBy(x => Math.Floor(x.Key / range.Step) * range.Step).ToDictionary(x => x.Key, x => x.Sum(v => v.Value));
        }

        var minValue = Settings.MinValue;
        Levels = range.Select((price, index) =>
        {
            var value = byLevel.GetValueOrDefault(price);
            // A value whose magnitude is below MinValue shows as 0, so with MinValue 5 a value of
            // -3 is hidden but -7 stays; every gridSize-th level from index 0 is marked, and a
            // gridSize of 0 marks none.
            return new DomModuleLevel(price, Math.Abs(value) < minValue ? 0 : value, gridSize > 0 && index % gridSize == 0);
        }).ToList();
    }
}
