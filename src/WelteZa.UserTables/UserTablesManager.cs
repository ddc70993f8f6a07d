/*
 * Builds the tab view models behind IUserTablesManager. Balances, deals and orders tabs are
 * created bare. Time and sales gets a table supplied by the caller. The positions and watchlist
 * tables get the injected trading tab manager's AddTradingTab as their open handler.
 */
using WelteZa.Connectors.Common;
using WelteZa.Core;
using WelteZa.Tables.TimeAndSales;
using WelteZa.UI.Kit;

namespace WelteZa.UserTables;

public class UserTablesManager : IUserTablesManager
{
    private readonly ITradingTabManager tradingTabManager;

    public UserTablesManager(ITradingTabManager tradingTabManager)
    {
        this.tradingTabManager = tradingTabManager;
    }

    public ITabDocument GetTimeAndSalesTable(TimeAndSalesTableViewModel timeAndSalesTable)
    {
        var tabViewModel = new TimeAndSalesTabViewModel();
        // Replaces the tab's default table with the caller's table. SetTable throws on null and
        // re-points the tab's state view at the new table.
        tabViewModel.SetTable(timeAndSalesTable);
        return tabViewModel;
    }

    public ITabDocument GetUserBalancesTable() => new UserBalancesTabViewModel();

    public ITabDocument GetUserDealsTable() => new UserDealsTabViewModel();

    public ITabDocument GetUserOrdersTable() => new UserOrdersTabViewModel();

    /// <summary>
    /// A row of the positions table opens a trading tab for its instrument.
    /// </summary>
    public ITabDocument GetUserPositionsTable()
    {
        var tabViewModel = new UserPositionsTabViewModel();
        tabViewModel.UserPositionsTable.SetOpenHandler(tradingTabManager.AddTradingTab);
        return tabViewModel;
    }

    /// <summary>
    /// A row of the watchlist opens a trading tab for its instrument.
    /// </summary>
    public ITabDocument GetWatchlistTable(IEnumerable<IInstrumentKey>? instruments = null)
    {
        var tabViewModel = new WatchlistTabViewModel();
        tabViewModel.WatchlistTable.SetOpenHandler(tradingTabManager.AddTradingTab);
        // Null, the default, leaves the watchlist empty; the module's tab factory calls it this
        // way. Other callers can seed the watchlist with instruments, which are added one at a
        // time in the order they are enumerated.
        if (instruments != null)
        {
            tabViewModel.AddSymbols(instruments);
        }

        return tabViewModel;
    }
}
