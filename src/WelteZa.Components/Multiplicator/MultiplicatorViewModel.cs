/*
 * Holds the chosen number of price steps per ladder level and the price range that results from
 * it. SetSettings loads the saved choice, and SetInstrumentKey reads the instrument's price
 * increment. Setting Multiplicator saves the value and passes it to Apply, which notifies bindings
 * and OnChanged handlers only on a real change.
 */
using WelteZa.Common;
using WelteZa.Common.Settings;
using WelteZa.Connectors.Common;
using WelteZa.UI.Kit;

namespace WelteZa.Components.Multiplicator;

/// <summary>
/// Chooses how many price steps make one level of the ladder; the choice is saved and handed to
/// the OnChanged handlers.
/// </summary>
public class MultiplicatorViewModel : ExNotifyBase
{
    private readonly DisposableAction<int> changed = new();
    private MultiplicatorSettings? settings;
    private int multiplicator = 1;
    private decimal priceStep;

    public IReadOnlyList<int> Multiplicators { get; } = new[] { 1, 2, 5, 10, 20, 50, 100 };

    public int Multiplicator
    {
        get => multiplicator;
        set
        {
            // Before SetSettings runs, a chosen value is applied but not saved.
            if (settings != null)
            {
                settings.Multiplicator = value;
                settings.Save();
            }

            Apply(value);
        }
    }

    /// <summary>
    /// The price range of one level.
    /// </summary>
    public decimal Step => priceStep * multiplicator;

    public IDisposable OnChanged(Action<int> handler) => changed.Attach(handler);

    public void SetInstrumentKey(IInstrumentKey instrumentKey)
    {
        // With no connector or security, the increment is 0, so Step reads 0.
        priceStep = instrumentKey.GetConnector()?.GetSecurity(instrumentKey)?.Price.Increment ?? 0;
        OnPropertyChanged(nameof(Step));
    }

    public void SetSettings(CommonSettings section)
    {
        settings = section.GetOrCreate<MultiplicatorSettings>();
        Apply(settings.Multiplicator);
    }

    private void Apply(int value)
    {
        // Values below 1 become 1; for example, 0 or -5 gives 1.
        if (SetProperty(ref multiplicator, Math.Max(1, value), nameof(Multiplicator)))
        {
            OnPropertyChanged(nameof(Step));
            changed.Invoke(multiplicator);
        }
    }
}
