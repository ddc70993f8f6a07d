using WelteZa.UI.Kit;

namespace WelteZa.Components.Candles;

/// <summary>
/// Edits the candle chart settings; each edit is saved at once.
/// </summary>
public class CandlesSettingsViewModel : ExNotifyBase
{
    private CandlesSettings settings = new();

    public bool ShowVolume
    {
        get => settings.ShowVolume;
        set
        {
            settings.ShowVolume = value;
            settings.Save();
            OnPropertyChanged();
        }
    }

    internal void SetSettings(CandlesSettings settings)
    {
        this.settings = settings;
        OnPropertyChanged(string.Empty);
    }
}
