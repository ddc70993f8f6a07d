using System.Collections.Generic;
using System.Windows.Input;

namespace WelteZa.TradingTab;

/// <summary>
/// The menus of the trading tab: the instrument picker that opens a tab, and the items that add
/// panels to the active tab.
/// </summary>
public interface ITradingTabService
{
    ICommand SelectInstrumentCommand { get; }

    IEnumerable<MenuItem> TradingMenuItems { get; }

    IEnumerable<MenuItem> ModuleMenuItems { get; }
}
