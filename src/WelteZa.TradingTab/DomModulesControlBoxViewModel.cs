/*
 * Control box that holds a replaceable DOM-module settings view model. SetProperty raises a change
 * notification whenever the panel assigns a new one.
 */
using System.Reflection;
using WelteZa.Components.DomModules;
using WelteZa.Connectors.Common;

namespace WelteZa.TradingTab;

[Obfuscation]
public class DomModulesControlBoxViewModel : ControlBoxViewModel
{
    private DomModuleSettingsViewModel settingsViewModel;

    [Obfuscation]
    public DomModuleSettingsViewModel Settings
    {
        get => settingsViewModel;
        set => SetProperty(ref settingsViewModel, value);
    }
}
