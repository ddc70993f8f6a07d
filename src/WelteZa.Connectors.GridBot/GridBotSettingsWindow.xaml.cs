/*
 * Code-behind that only loads the window's XAML markup, after a one-time localization setup.
 */
using System.Windows;
using WelteZa.Common;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager.WPF;
using WelteZa.UI.Kit;
using WelteZa.UI.Localization;

namespace WelteZa.Connectors.GridBot;

public partial class GridBotSettingsWindow
{
    /// <summary>
    /// Runs once before the first instance is built, so LocalizationKeys.Init has finished before
    /// any InitializeComponent call.
    /// </summary>
    static GridBotSettingsWindow() {
        LocalizationKeys.Init();
    }

    public GridBotSettingsWindow()
    {
        InitializeComponent();
    }
}
