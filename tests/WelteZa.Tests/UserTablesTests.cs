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
        var timeAndSales = (TimeAndSalesTabViewModel)layout.OpenTab(TimeAndSalesTabViewModel.TabType);
        timeAndSales.SelectInstrumentCommand.SelectInstrument(key);
        timeAndSales.TimeAndSalesTable.IsAggTrade = true;
        ((UserBalancesTabViewModel)layout.OpenTab(UserBalancesTabViewModel.TabType)).UserBalancesTable.IsShowOnlyPositive = true;
        ((UserDealsTabViewModel)layout.OpenTab(UserDealsTabViewModel.TabType)).UserDealsTable.DataGridSettings = "deals-columns";
        ((UserOrdersTabViewModel)layout.OpenTab(UserOrdersTabViewModel.TabType)).UserOrdersTable.IsOnlyActive = true;
        layout.OpenTab(UserPositionsTabViewModel.TabType);
        ((WatchlistTabViewModel)layout.OpenTab(WatchlistTabViewModel.TabType)).WatchlistTable.AddInstrument(key);
        layout.SaveTabs();

        var saved = new StateSettings();
        saved.SetFileService(FileServiceManager.Default.GetFileService(typeof(StateSettings).FullName + ".json"));
        saved.Load();
        Assert.Equal(6, saved.GetSections<TabState>().Count());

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
        Assert.Same(tabs[5], restored.ActiveTab);
        layout.Tabs.Concat(tabs).OfType<IDisposable>().ToList().ForEach(x => x.Dispose());
    }

    [Fact]
    public void TablesFollowTheExchangesOrdersDealsPositionsAndBalances()
    {
        var exchange = SimExchange.Connector;
        var key = SimExchange.Key(ExchangeType.FuturesSmartX, "BTCUSDT");
        exchange.SetPrice(key, 30000);
        using var orders = new UserOrdersTableViewModel { IsOnlyActive = true };
        using var deals = new UserDealsTableViewModel();
        using var positions = new UserPositionsTableViewModel();
        using var balances = new UserBalancesTableViewModel();
        var dealsBefore = deals.Items.Count;

        key.OrderCreateLimit(OrderSide.Buy, 29000, 0.01m, null).OrderInit();
        var order = Assert.Single(orders.Items, x => x.Key.InstrumentKey.Equals(key));
        Assert.Equal(OrderStatus.New, order.Status);
        Assert.Contains(balances.Items, x => x.Asset == "USDT" && x.Locked > 0);
        key.GetUserOrders().Orders.Where(x => x.Key == order.Key).OrdersClose();
        Assert.DoesNotContain(orders.Items, x => x.Key == order.Key);

        key.OrderCreateLimit(OrderSide.Buy, 29900, 0.01m, null).OrderInit();
        exchange.SetPrice(key, 29800);
        Assert.Equal(dealsBefore + 1, deals.Items.Count);
        Assert.Equal(29900, deals.Items.Last().Price);
        var position = Assert.Single(positions.Items, x => x.Key.Equals(key));
        Assert.Equal(0.01m, position.Amount);

        key.GetUserPosition().ClosePosition();
        Assert.DoesNotContain(positions.Items, x => x.Key.Equals(key));
    }

    [Fact]
    public void TimeAndSalesPutsTheNewestFirstAndMergesSamePriceAndSideOnlyWhenAggregating()
    {
        var exchange = SimExchange.Connector;
        var key = SimExchange.Key(ExchangeType.SpotSmartX, "BTCUSDT");
        using var table = new TimeAndSalesTableViewModel();
        table.SetInstrumentKey(key);
        ITick last = null!;
        using var trades = exchange.SubscribeAggTrades(key, tick => last = tick);

        foreach (var price in new[] { 30000m, 30000m, 30010m, 30020m })
            exchange.SetPrice(key, price);
        Assert.Equal(new[] { 30020m, 30010m, 30000m, 30000m }, table.Items.Select(x => x.Price));

        table.IsAggTrade = true;
        for (var i = 0; i < 6; i++)
        {
            var (top, second) = (table.Items[0], table.Items[1]);
            exchange.SetPrice(key, 30020);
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
        Assert.Equal(2001, item.LastPrice);
        Assert.Equal(2001, item.BestBid);

        watchlist.WatchlistTable.OpenCommand.Execute(item);
        Assert.False(watchlist.WatchlistTable.OpenCommand.CanExecute(null));
        Assert.Equal(new[] { key }, tradingTabs.Opened);
    }
}
