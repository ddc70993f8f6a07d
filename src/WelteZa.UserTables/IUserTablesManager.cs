/*
 * Declares the factory calls that hand out ready-made tabs for time and sales, balances, deals,
 * orders and positions, plus a watchlist that can start out holding given instruments.
 */
using System.Collections.Generic;

using WelteZa.Connectors.Common;
using WelteZa.UI.Kit;
using WelteZa.Tables.TimeAndSales;

namespace WelteZa.UserTables;

public interface IUserTablesManager
{
    ITabDocument GetTimeAndSalesTable(TimeAndSalesTableViewModel table);

    ITabDocument GetUserBalancesTable();

    ITabDocument GetUserDealsTable();

    ITabDocument GetUserOrdersTable();

    ITabDocument GetUserPositionsTable();

    ITabDocument GetWatchlistTable(IEnumerable<IInstrumentKey>? instruments = null);
}
