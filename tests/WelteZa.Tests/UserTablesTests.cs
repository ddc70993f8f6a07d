/*
 * Checks the user table tabs and tables against the simulated exchange. Start fills a container as
 * the program does, with a recording trading tab manager in place of real trading tabs. The tests
 * open, save and restore each table tab; follow an order's life through the orders, deals,
 * positions and balances tables; check time and sales ordering and aggregation; and drive the
 * watchlist. Like the trading tab tests, they run in the "Exchange" collection because they share
 * the connector and the state file.
 */
using Prism.Unity;
using WelteZa.Common.Services;
using WelteZa.Common.Settings;
using WelteZa.Connectors.Common;
using WelteZa.Core;
using WelteZa.Tables.TimeAndSales;
using WelteZa.Tables.UserBalances;
using WelteZa.Tables.UserDeals;
using WelteZa.Tables.UserOrders;
using WelteZa.Tables.UserPositions;
using WelteZa.UserTables;

namespace WelteZa.Tests;

[Collection("Exchange")]
public class UserTablesTests
{
    /// <summary>
    /// Records the requested keys instead of opening tabs, so the watchlist test can check what
    /// would have been opened.
    /// </summary>
    private sealed class TradingTabs : ITradingTabManager
    {
        public List<IInstrumentKey> Opened { get; } = new();

        public void AddTradingTab(IInstrumentKey instrumentKey) => Opened.Add(instrumentKey);
    }

    /// <summary>
    /// The container as the program's start fills it, less the WPF resources that the user tables
    /// module merges when it registers its types.
    /// </summary>
    private static (LayoutService Layout, TradingTabs TradingTabs) Start()
    {
        var container = new UnityContainerExtension();
        var tradingTabs = new TradingTabs();
        new CoreModule().RegisterTypes(container);
        // Registered as an instance, so the modules resolve the same recorder that is returned to
        // the test.
        container.RegisterInstance<ITradingTabManager>(tradingTabs);
        container.RegisterSingleton<IUserTablesManager, UserTablesManager>();
        new UserTablesModule().OnInitialized(container);
        return (container.Resolve<LayoutService>(), tradingTabs);
    }

    [Fact]
    public void TabsAreOpenedSavedAndRestoredWithTheirState()
    {
        var key = SimExchange.Key(ExchangeType.SpotSmartX, "ETHUSDT");
        var (layout, _) = Start();
        // The opening order sets the tab order, and the restored tabs are checked by index 0 to 5.
        var timeAndSales = (TimeAndSalesTabViewModel)layout.OpenTab(TimeAndSalesTabViewModel.TabType);
        timeAndSales.SelectInstrumentCommand.SelectInstrument(key);
        timeAndSales.TimeAndSalesTable.IsAggTrade = true;
        ((UserBalancesTabViewModel)layout.OpenTab(UserBalancesTabViewModel.TabType)).UserBalancesTable.IsShowOnlyPositive = true;
        ((UserDealsTabViewModel)layout.OpenTab(UserDealsTabViewModel.TabType)).UserDealsTable.DataGridSettings = "deals-columns";
        ((UserOrdersTabViewModel)layout.OpenTab(UserOrdersTabViewModel.TabType)).UserOrdersTable.IsOnlyActive = true;
        // The positions tab is left unchanged but still writes a section, which gives the six
        // sections counted below.
        layout.OpenTab(UserPositionsTabViewModel.TabType);
        ((WatchlistTabViewModel)layout.OpenTab(WatchlistTabViewModel.TabType)).WatchlistTable.AddInstrument(key);
        layout.SaveTabs();

        var saved = new StateSettings();
        saved.SetFileService(FileServiceManager.Default.GetFileService(typeof(StateSettings).FullName + ".json"));
        saved.Load();
        Assert.Equal(6, saved.GetSections<TabState>().Count());

        // A second container with its own layout restores from the same file.
        var (restored, _) = Start();
        restored.RestoreTabs();
        var tabs = restored.Tabs.ToList();
        Assert.Equal(layout.Tabs.Select(x => x.GetType()), tabs.Select(x => x.GetType()));
        var table = ((TimeAndSalesTabViewModel)tabs[0]).TimeAndSalesTable;
        Assert.Equal(key, table.InstrumentKey);
        Assert.True(table.IsAggTrade);
        Assert.True(((UserBalancesTabViewModel)tabs[1]).UserBalancesTable.IsShowOnlyPositive);
        Assert.Equal("deals-columns", ((UserDealsTabViewModel)tabs[2]).UserDealsTable.DataGridSettings);
        Assert.True(((UserOrdersTabViewModel)tabs[3]).UserOrdersTable.IsOnlyActive);
        Assert.Equal(new[] { key }, ((WatchlistTabViewModel)tabs[5]).InstrumentsToSave());
        // The watchlist, opened last, is still the active tab after restore.
        Assert.Same(tabs[5], restored.ActiveTab);
        // Disposes the tabs of both layouts.
        layout.Tabs.Concat(tabs).OfType<IDisposable>().ToList().ForEach(x => x.Dispose());
    }

    [Fact]
    public void TablesFollowTheExchangesOrdersDealsPositionsAndBalances()
    {
        var exchange = SimExchange.Connector;
        var key = SimExchange.Key(ExchangeType.FuturesSmartX, "BTCUSDT");
        exchange.SetPrice(key, 30000);
        // IsOnlyActive makes a cancelled order leave the table, which the check after OrdersClose
        // relies on.
        using var orders = new UserOrdersTableViewModel { IsOnlyActive = true };
        using var deals = new UserDealsTableViewModel();
        using var positions = new UserPositionsTableViewModel();
        using var balances = new UserBalancesTableViewModel();
        UserOrderItem order = null!;
        bool IsFuturesUsdt(UserBalanceItem x) => x.Exchange == ExchangeType.FuturesSmartX && x.Asset == "USDT";

        // A buy at 29000, below the price of 30000, rests as New and locks 0.01 × 29000 / 10 = 29.
        key.OrderCreateLimit(OrderSide.Buy, 29000, 0.01m, null).OrderInit();
        SimExchange.Eventually(() => order = Assert.Single(orders.Items, x => x.Key.InstrumentKey.Equals(key)));
        Assert.Equal(OrderStatus.New, order.Status);
        SimExchange.Eventually(() => Assert.Contains(balances.Items, x => IsFuturesUsdt(x) && x.Locked == 29m));
        key.GetUserOrders().Orders.Where(x => x.Key == order.Key).OrdersClose();
        SimExchange.Eventually(() => Assert.DoesNotContain(orders.Items, x => x.Key == order.Key));

        // A buy at 29900 rests until the price drops to 29800, which crosses it: the fill is at
        // the order price, and a 0.01 position opens.
        key.OrderCreateLimit(OrderSide.Buy, 29900, 0.01m, null).OrderInit();
        SimExchange.Eventually(() => order = Assert.Single(orders.Items, x => x.Key.InstrumentKey.Equals(key)));
        exchange.SetPrice(key, 29800);
        SimExchange.Eventually(() => Assert.Equal(29900, Assert.Single(deals.Items, x => x.Key == order.Key).Price));
        SimExchange.Eventually(() => Assert.Equal(0.01m, Assert.Single(positions.Items, x => x.Key.Equals(key)).Amount));

        // The open position keeps its margin, 0.01 * 29900 / 10, locked until it is closed.
        SimExchange.Eventually(() => Assert.Contains(balances.Items, x => IsFuturesUsdt(x) && x.Locked == 29.9m));
        key.GetUserPosition().ClosePosition();
        SimExchange.Eventually(() => Assert.DoesNotContain(positions.Items, x => x.Key.Equals(key)));
        SimExchange.Eventually(() => Assert.Contains(balances.Items, x => IsFuturesUsdt(x) && x.Locked == 0));
    }

    /// <summary>
    /// A limit order that crosses the spread fills at once at the book's price with the taker rate,
    /// as a market order does.
    /// </summary>
    [Fact]
    public void LimitOrderCrossingTheSpreadFillsAtTheBookPriceAsTaker()
    {
        var exchange = SimExchange.Connector;
        var key = SimExchange.Key(ExchangeType.FuturesSmartX, "BTCUSDT");
        exchange.SetPrice(key, 30000);
        using var deals = new UserDealsTableViewModel();
        // A unique client order id finds this order among any that other tests left on the shared
        // connector.
        var id = Guid.NewGuid().ToString("N");

        // A buy at 30100, above the price of 30000, crosses the spread.
        key.OrderCreateLimit(OrderSide.Buy, 30100, 0.01m, id).OrderInit();
        try
        {
            SimExchange.Eventually(() =>
            {
                var order = Assert.Single(key.GetUserOrders().Orders, x => x.ClientOrderId == id);
                var deal = Assert.Single(deals.Items, x => x.Key == order.Key);
                // The expected commission is 0.01 × 30000.1 × 0.0005 = 0.1500005.
                Assert.Equal((30000.1m, 0.01m, 0.01m * 30000.1m * 0.0005m), (deal.Price, deal.Quantity, deal.Commission));
            });
        }
        finally
        {
            // Closing in finally means a failed assert leaves no open position behind for later
            // tests.
            key.GetUserPosition().ClosePosition();
        }
    }

    [Fact]
    public void TimeAndSalesPutsTheNewestFirstAndMergesSamePriceAndSideOnlyWhenAggregating()
    {
        var exchange = SimExchange.Connector;
        var key = SimExchange.Key(ExchangeType.SpotSmartX, "BTCUSDT");
        using var table = new TimeAndSalesTableViewModel();
        table.SetInstrumentKey(key);
        ITick last = null!;
        // The test's own subscription captures each trade, so the asserts know its side and
        // quantity.
        using var trades = exchange.SubscribeAggTrades(key, tick => last = tick);

        // The newest trade comes first, and the two 30000 trades stay separate rows while
        // aggregation is off.
        foreach (var price in new[] { 30000m, 30000m, 30010m, 30020m })
            exchange.SetPrice(key, price);
        SimExchange.Eventually(() =>
        {
            Assert.Equal(new[] { 30020m, 30010m, 30000m, 30000m }, table.Items.Select(x => x.Price));
            Assert.Equal(30020m, last?.Price);
        });

        table.IsAggTrade = true;
        // Six trades come in at 30020. When a trade's side matches the top row, its quantity is
        // added to that row and the second row is unchanged; otherwise a new row goes on top and
        // the old top becomes second.
        for (var i = 0; i < 6; i++)
        {
            var (top, second) = (table.Items[0], table.Items[1]);
            var before = last;
            exchange.SetPrice(key, 30020);

            // The table subscribed first: its update is posted before the test has the trade.
            SimExchange.Eventually(() => Assert.NotSame(before, last));
            var merged = last.BuySell == top.Side;
            Assert.Equal(merged ? top.Quantity + last.Quantity : last.Quantity, table.Items[0].Quantity);
            Assert.Same(merged ? second : top, table.Items[1]);
        }
    }

    [Fact]
    public void WatchlistRowsFollowPricesAndOpenTradingTabs()
    {
        var key = SimExchange.Key(ExchangeType.SpotSmartX, "ETHUSDT");
        var (layout, tradingTabs) = Start();
        var watchlist = (WatchlistTabViewModel)layout.OpenTab(WatchlistTabViewModel.TabType);
        watchlist.AddSymbols(new[] { key });
        SimExchange.Connector.SetPrice(key, 2001);
        var item = Assert.Single(watchlist.WatchlistTable.Items);
        // After SetPrice the simulated exchange reports 2001 as both the last price and the best
        // bid.
        SimExchange.Eventually(() => Assert.Equal((2001m, 2001m), (item.LastPrice, item.BestBid)));

        watchlist.WatchlistTable.OpenCommand.Execute(item);
        // Without an item the command cannot run.
        Assert.False(watchlist.WatchlistTable.OpenCommand.CanExecute(null));
        // Opening the row passes its key to the trading tab manager.
        Assert.Equal(new[] { key }, tradingTabs.Opened);
    }
}
