/*
 * Defines six docking-document tabs. Each owns one table view model and round-trips its settings
 * through a TabState: GetSettings builds a fresh state from the table, and SetSettings converts an
 * incoming state and applies it. Time and sales is the odd one out, because its table can be
 * replaced through SetTable. It therefore keeps the last state so the state can be reapplied, and
 * its static constructor loads settings that all its tables share. The watchlist tab also takes
 * instruments directly, through AddSymbols.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;

using WelteZa.Core;
using WelteZa.Tables.TimeAndSales;
using WelteZa.Tables.Watchlist;
using WelteZa.Tables.UserBalances;
using WelteZa.Tables.UserDeals;
using WelteZa.Tables.UserOrders;
using WelteZa.Tables.UserPositions;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager.WPF;

namespace WelteZa.UserTables;

[Obfuscation]
internal class TimeAndSalesTabViewModel : DockingDocument
{
    public const string TabType = "TimeAndSalesTab";

    /// <summary>
    /// Null until SetSettings runs. It is kept so that SetTable can apply the same saved values to
    /// a replacement table.
    /// </summary>
    private TimeAndSalesTabState? tabState;

    private TimeAndSalesTableViewModel timeAndSalesTable = new ();

    /// <summary>
    /// Runs once before the first instance is created. It reads the settings file and passes the
    /// result to the table type's static SetSettings, so every time-and-sales table gets the same
    /// settings object.
    /// </summary>
    static TimeAndSalesTabViewModel()
    {
        var timeAndSalesSettingsStorage = new TimeAndSalesSettingsStorage();
        TimeAndSalesTableViewModel.SetSettings(timeAndSalesSettingsStorage.TimeAndSalesSettings);
    }

    public TimeAndSalesTabViewModel()
    {
        // Starts with the default table's state view; SetTable replaces it when the table is
        // swapped.
        StateViewModel = timeAndSalesTable.StateViewModel;
        // The lambda reads the TimeAndSalesTable property when it runs, so after SetTable the
        // picked instrument goes to the new table. The callback's second argument is ignored.
        SelectInstrumentCommand = new InstrumentsWindowCommand((key, _) => TimeAndSalesTable.SetInstrumentKey(key));
    }

    /// <summary>
    /// Opens the instrument picker; the chosen instrument feeds the table and is saved with the tab.
    /// </summary>
    public InstrumentsWindowCommand SelectInstrumentCommand { get; }

    public TimeAndSalesTableViewModel TimeAndSalesTable
    {
        get => timeAndSalesTable;

        private set => SetProperty(ref timeAndSalesTable, value);
    }

    /// <summary>
    /// SetSettings and SetTable may come in either order. If the state arrives first, it is applied
    /// to the current table and then reapplied after SetTable. If the table arrives first, the
    /// state is applied to it directly.
    /// </summary>
    public override void SetSettings(TabState state)
    {
        tabState = state.Convert<TimeAndSalesTabState>();
        SetSettingsInternal();
    }

    /// <summary>
    /// Saves the instrument, the grid layout and the aggregated-trade flag from whichever table is
    /// current.
    /// </summary>
    public override TabState GetSettings() => new TimeAndSalesTabState
    {
        InstrumentKey = TimeAndSalesTable.InstrumentKey,
        DataGridState = TimeAndSalesTable.DataGridSettings,
        IsAggTrade = TimeAndSalesTable.IsAggTrade,
    };

    internal void SetTable(TimeAndSalesTableViewModel timeAndSalesTable)
    {
        ArgumentNullException.ThrowIfNull(timeAndSalesTable, nameof(timeAndSalesTable));
        TimeAndSalesTable = timeAndSalesTable;
        // The state view has to follow the new table; otherwise the tab would keep showing the old
        // table's state.
        StateViewModel = timeAndSalesTable.StateViewModel;
        if (tabState != null)
        {
            SetSettingsInternal();
        }
    }

    /// <summary>
    /// Callers reach this method only once tabState has been set, either right after SetSettings
    /// assigns it or behind SetTable's null check. A null saved instrument keeps the table's
    /// current instrument, while the grid settings and the aggregated-trade flag are always
    /// overwritten.
    /// </summary>
    private void SetSettingsInternal()
    {
        if (tabState!.InstrumentKey is not null)
        {
            TimeAndSalesTable.SetInstrumentKey(tabState.InstrumentKey);
        }

        TimeAndSalesTable.DataGridSettings = tabState.DataGridState;
        TimeAndSalesTable.IsAggTrade = tabState.IsAggTrade;
    }
}

[Obfuscation]
internal class UserBalancesTabViewModel : DockingDocument
{
    public const string TabType = "UserBalancesTab";

    private readonly UserBalancesTableViewModel userBalancesTable = new ();

    public UserBalancesTabViewModel()
    {
        // Unlike time and sales, which borrows its table's state view, this tab builds a text
        // state from a language key.
        CreateTextState(LanguageUserBalancesKeys.BalanceKey);
    }

    public UserBalancesTableViewModel UserBalancesTable => userBalancesTable;

    public override void SetSettings(TabState state)
    {
        var tabState = state.Convert<UserBalancesTabState>();
        UserBalancesTable.DataGridSettings = tabState.DataGridState;
        UserBalancesTable.IsShowOnlyPositive = tabState.IsShowOnlyPositive;
    }

    public override TabState GetSettings() => new UserBalancesTabState
    {
        DataGridState = UserBalancesTable.DataGridSettings,
        IsShowOnlyPositive = UserBalancesTable.IsShowOnlyPositive,
    };
}

[Obfuscation]
internal class UserDealsTabViewModel : DockingDocument
{
    public const string TabType = "UserDealsTab";

    private readonly UserDealsTableViewModel userDealsTable = new ();

    public UserDealsTabViewModel()
    {
        CreateTextState(LanguageUserDealsKeys.UserDealsKey);
    }

    public UserDealsTableViewModel UserDealsTable => userDealsTable;

    public override void SetSettings(TabState state)
    {
        // Deals carry no extra fields, so the plain TableTabState is enough. GetSettings passes
        // TabType to its constructor so that the state names this tab.
        var tabState = state.Convert<TableTabState>();
        UserDealsTable.DataGridSettings = tabState.DataGridState;
    }

    public override TabState GetSettings() => new TableTabState(TabType)
    {
        DataGridState = UserDealsTable.DataGridSettings,
    };
}

[Obfuscation]
internal class UserOrdersTabViewModel : DockingDocument
{
    public const string TabType = "UserOrdersTab";

    private readonly UserOrdersTableViewModel userOrdersTable = new ();

    public UserOrdersTabViewModel()
    {
        CreateTextState(LanguageUserOrdersKeys.UserOrdersKey);
    }

    public UserOrdersTableViewModel UserOrdersTable => userOrdersTable;

    public override void SetSettings(TabState state)
    {
        var tabState = state.Convert<UserOrdersTabState>();
        UserOrdersTable.DataGridSettings = tabState.DataGridState;
        UserOrdersTable.IsOnlyActive = tabState.IsOnlyActive;
    }

    public override TabState GetSettings() => new UserOrdersTabState
    {
        DataGridState = UserOrdersTable.DataGridSettings,
        IsOnlyActive = UserOrdersTable.IsOnlyActive,
    };
}

[Obfuscation]
internal class UserPositionsTabViewModel : DockingDocument
{
    public const string TabType = "UserPositionsTab";

    private readonly UserPositionsTableViewModel userPositionsTable = new ();

    public UserPositionsTabViewModel()
    {
        CreateTextState(LanguageUserPositionsKeys.UserPositionsKey);
    }

    public UserPositionsTableViewModel UserPositionsTable => userPositionsTable;

    public override void SetSettings(TabState state)
    {
        var tabState = state.Convert<TableTabState>();
        UserPositionsTable.DataGridSettings = tabState.DataGridState;
    }

    public override TabState GetSettings() => new TableTabState(TabType)
    {
        DataGridState = UserPositionsTable.DataGridSettings
    };
}

[Obfuscation]
internal class WatchlistTabViewModel : DockingDocument
{
    public const string TabType = "WatchlistTab";

    private readonly WatchlistTableViewModel watchlistTable = new ();

    public WatchlistTabViewModel()
    {
        CreateTextState(LanguageWatchlistKeys.WatchlistKey);
    }

    public WatchlistTableViewModel WatchlistTable => watchlistTable;

    /// <summary>
    /// Restored instruments are added to whatever the table already holds. A state with no
    /// instrument array adds nothing.
    /// </summary>
    public override void SetSettings(TabState state)
    {
        var tabState = state.Convert<WatchlistTabState>();
        watchlistTable.DataGridSettings = tabState.DataGridState;
        if (tabState.Instruments != null)
        {
            watchlistTable.AddInstruments(tabState.Instruments);
        }
    }

    /// <summary>
    /// ToArray copies the instruments at save time, so later edits to the watchlist do not change
    /// the saved state.
    /// </summary>
    public override TabState GetSettings() => new WatchlistTabState
    {
        DataGridState = WatchlistTable.DataGridSettings,
        Instruments = watchlistTable.InstrumentsToSave().ToArray(),
    };

    /// <summary>
    /// Restoring is simply adding, with the same effect as AddSymbols.
    /// </summary>
    public void RestoreInstruments(IEnumerable<IInstrumentKey> instrumentList)
    {
        AddSymbols(instrumentList);
    }

    public IEnumerable<IInstrumentKey> InstrumentsToSave() => watchlistTable.InstrumentsToSave();

    /// <summary>
    /// Adds the keys one by one in enumeration order. The manager's GetWatchlistTable uses this
    /// method to seed a new tab.
    /// </summary>
    public void AddSymbols(IEnumerable<IInstrumentKey> instrumentList)
    {
        foreach (var instrumentKey in instrumentList)
        {
            watchlistTable.AddInstrument(instrumentKey);
        }
    }
}
