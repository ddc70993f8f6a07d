using System.Windows.Controls;

namespace WelteZa.Connectors.TradingBots;

/// <summary>
/// The table of all trading bots, over its own TradingBotsTableViewModel.
/// </summary>
public partial class TradingBotsView : UserControl
{
	public TradingBotsView()
	{
		InitializeComponent();
	}
}
