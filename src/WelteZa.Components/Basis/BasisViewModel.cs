using WelteZa.Common;
using WelteZa.Common.Settings;
using WelteZa.Connectors.Common;
using WelteZa.Processing.Clusters;
using WelteZa.UI.Kit;

namespace WelteZa.Components.Basis;

/// <summary>
/// Chooses the basis of a panel; each choice is saved and handed to the OnChanged handlers. A
/// value of zero or less closes nothing, so it is refused and the last value stays.
/// </summary>
public class BasisViewModel : ExNotifyBase, IBasis
{
    private readonly DisposableAction<IBasis> changed = new();
    private BasisSettings settings = new();
    private string baseActive = string.Empty;

    public IReadOnlyList<ClusterBasis> Types { get; } = Enum.GetValues<ClusterBasis>();

    public ClusterBasis Type
    {
        get => settings.Type;
        set => Edit(() => settings.Type = value);
    }

    public decimal Value
    {
        get => settings.Value;
        set
        {
            if (value > 0)
                Edit(() => settings.Value = value);
            else
                OnPropertyChanged();
        }
    }

    /// <summary>
    /// The unit of the value: seconds, the instrument's base asset, or trades.
    /// </summary>
    public string Unit => Type switch
    {
        ClusterBasis.Time => "s",
        ClusterBasis.Volume => baseActive,
        _ => "#",
    };

    public IDisposable OnChanged(Action<IBasis> handler) => changed.Attach(handler);

    public void SetInstrumentKey(IInstrumentKey instrumentKey)
    {
        baseActive = instrumentKey.GetConnector()?.GetSecurity(instrumentKey)?.BaseActive ?? string.Empty;
        OnPropertyChanged(nameof(Unit));
    }

    public void SetSettings(CommonSettings section)
    {
        settings = section.GetOrCreate<BasisSettings>();
        OnPropertyChanged(string.Empty);
        changed.Invoke(this);
    }

    private void Edit(Action edit)
    {
        var type = settings.Type;
        var value = settings.Value;
        edit();
        if (type == settings.Type && value == settings.Value)
            return;

        settings.Save();
        OnPropertyChanged(string.Empty);
        changed.Invoke(this);
    }
}
