using WelteZa.UI.Kit;

namespace WelteZa.Connectors.TradingBots;

/// <summary>
/// The settings dialog of one bot; its data context is the bot type's settings view model.
/// </summary>
internal partial class TradingBotsSettingsWindow : ExToolWindow
{
	public TradingBotsSettingsWindow()
	{
		InitializeComponent();
	}
}
