/*
 * Control box for the DOM panel. It owns a DOM settings view model and a multiplicator view model,
 * and both are disposed with it. Instrument key changes go to the base class and to the
 * multiplicator, while settings go only to the multiplicator.
 */
using System.Reflection;
using WelteZa.Components.DOM;
using WelteZa.Components.Multiplicator;
using WelteZa.Connectors.Common;

namespace WelteZa.TradingTab;

[Obfuscation]
internal class DomControlBoxViewModel : ControlBoxViewModel
{
    public DomControlBoxViewModel()
    {
        AttachDispose(DomSettings = new());
        AttachDispose(Multiplicator = new());
    }

    [Obfuscation]
    public DomSettingsViewModel DomSettings { get; set; }

    [Obfuscation]
    public MultiplicatorViewModel Multiplicator { get; }

    public override void SetInstrumentKey(IInstrumentKey instrumentKey)
    {
        base.SetInstrumentKey(instrumentKey);
        Multiplicator.SetInstrumentKey(instrumentKey);
    }

    public override void SetSettings(WelteZa.Common.Settings.CommonSettings section)
    {
        Multiplicator.SetSettings(section);
    }
}
