/*
 * Control box for trades that owns a trades settings view model, which is disposed with it. It
 * passes both the instrument key and the settings to that view model, after the base class has
 * handled them.
 */
using System.Reflection;
using WelteZa.Components.Trades;
using WelteZa.Connectors.Common;

namespace WelteZa.TradingTab;

public class TradesControlBoxViewModel : ControlBoxViewModel
{
    public TradesControlBoxViewModel()
    {
        AttachDispose(Settings = new());
    }

    [Obfuscation]
    public TradesSettingsViewModel Settings { get; }

    [Obfuscation]
    public override void SetInstrumentKey(IInstrumentKey instrumentKey)
    {
        base.SetInstrumentKey(instrumentKey);
        Settings.SetInstrumentKey(instrumentKey);
    }

    [Obfuscation]
    public override void SetSettings(WelteZa.Common.Settings.CommonSettings settings)
    {
        base.SetSettings(settings);
        Settings.SetSettings(settings);
    }
}
