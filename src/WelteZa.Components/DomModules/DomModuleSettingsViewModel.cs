using WelteZa.UI.Kit;

namespace WelteZa.Components.DomModules;

/// <summary>
/// Edits the module settings; each edit is saved at once and redraws the module.
/// </summary>
public class DomModuleSettingsViewModel : ExNotifyBase
{
    private readonly Action changed;
    private DomModuleSettings? settings;

    internal DomModuleSettingsViewModel(Action changed)
    {
        this.changed = changed;
    }

    public decimal MinValue
    {
        get => settings?.MinValue ?? 0;
        set
        {
            if (settings == null)
                return;

            settings.MinValue = value;
            settings.Save();
            OnPropertyChanged();
            changed();
        }
    }

    internal void SetSettings(DomModuleSettings settings)
    {
        this.settings = settings;
        OnPropertyChanged(string.Empty);
        changed();
    }
}
