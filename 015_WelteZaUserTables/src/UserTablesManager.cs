using WelteZa.Connectors.Common;
using WelteZa.Core;
using WelteZa.Tables.TimeAndSales;
using WelteZa.UI.Kit;

namespace WelteZa.UserTables;

public partial class UserTablesManager : IUserTablesManager
{
    private readonly ITradingTabManager tradingTabManager;

    public UserTablesManager(ITradingTabManager tradingTabManager)
    {
        this.tradingTabManager = tradingTabManager;
    }

    /// <summary>
    /// Wraps an existing table in a new tab instead of creating a fresh table, so the tab shows
    /// that table's data.
    /// </summary>
    public ITabDocument GetTimeAndSalesTable(TimeAndSalesTableViewModel timeAndSalesTable)
    {
        var tabViewModel = new TimeAndSalesTabViewModel();
        tabViewModel.SetTable(timeAndSalesTable);
        return tabViewModel;
    }

    /// <summary>
    /// Each call returns a new tab with its own table; nothing is cached or shared between calls.
    /// </summary>
    public ITabDocument GetUserBalancesTable() => new UserBalancesTabViewModel();

    public ITabDocument GetUserDealsTable() => new UserDealsTabViewModel();

    public ITabDocument GetUserOrdersTable() => new UserOrdersTabViewModel();
}
