using System.Runtime.CompilerServices;
using WelteZa.UI.Kit;

namespace WelteZa.Components.DOM;

/// <summary>
/// Edits the order book settings; each edit is saved at once, so the panels that follow the
/// settings hear of it.
/// </summary>
public class DomSettingsViewModel : ExNotifyBase
{
    private DomSettings? settings;

    public int LabelRoundLevel
    {
        get => settings?.LabelRoundLevel ?? 0;
        set => Edit(x => x.LabelRoundLevel = value);
    }

    public int StopLimitOffset
    {
        get => settings?.StopLimitOffset ?? 0;
        set => Edit(x => x.StopLimitOffset = value);
    }

    internal void SetSettings(DomSettings settings)
    {
        this.settings = settings;
        OnPropertyChanged(string.Empty);
    }

    private void Edit(Action<DomSettings> edit, [CallerMemberName] string? propertyName = null)
    {
        if (settings == null)
            return;

        edit(settings);
        settings.Save();
        OnPropertyChanged(propertyName);
    }
}
