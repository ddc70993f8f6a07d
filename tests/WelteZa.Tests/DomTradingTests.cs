using WelteZa.Components.DOM;
using WelteZa.Components.DomModules;
using WelteZa.Connectors.Common;
using WelteZa.TradingTab;
using WelteZa.UI.Kit.HotKeys;

namespace WelteZa.Tests;

/// <summary>
/// Hot key actions carried out by the order book, handed in as the action a press resolves to.
/// The exchange reports after the call returns, so each check waits for it with a deadline.
/// </summary>
[Collection("Exchange")]
public class DomTradingTests
{
    private static IInstrumentKey Key()
    {
        var key = SimExchange.Key(ExchangeType.FuturesSmartX, "BTCUSDT");
        SimExchange.Connector.SetPrice(key, 30000);
        return key;
    }

    private static void WaitFor(Func<bool> condition) => SimExchange.Eventually(() => Assert.True(condition()));

    private static List<IUserOrder> Active(IInstrumentKey key) => key.GetUserOrders().Orders.Where(x => x.IsOrderActive()).ToList();

    /// <summary>
    /// Cancels the instrument's orders and closes its position, and waits until the exchange has.
    /// </summary>
    private static void Clean(IInstrumentKey key)
    {
        Active(key).OrdersClose();
        key.GetUserPosition().ClosePosition();
        WaitFor(() => Active(key).Count == 0 && key.GetUserPosition().Amount == 0);
    }

    private static decimal? Shown(DomViewModel dom, decimal price) => dom.Levels.FirstOrDefault(x => x.Price == price)?.OrdersVolume;

    /// <summary>
    /// The ladder at 30000 (best ask 30000.1) with a lot of 0.01 and a stop-limit offset of 3 steps.
    /// </summary>
    private static DomViewModel OpenDom(IInstrumentKey key)
    {
        Clean(key);
        var dom = new DomViewModel { TradingQuantity = 0.01m };
        dom.SetSettings(new DomSettings());
        dom.Settings.StopLimitOffset = 3;
        dom.SetInstrumentKey(key);
        WaitFor(() => dom.Levels.Any(x => x.Price == 30000 && x.BidVolume > 0));
        return dom;
    }

    [Fact]
    public void RowPressesRestOrdersShownInTheirRowsAndCancelSelectedLeavesTheOthers()
    {
        var key = Key();
        using var dom = OpenDom(key);
        try
        {
            dom.Execute(HotKeyAction.LimitBuyOrder, 29999.5m);
            WaitFor(() => Shown(dom, 29999.5m) == 0.01m);
            var limit = Active(key).Single();
            Assert.Equal((OrderSide.Buy, OrderType.Limit, 29999.5m), (limit.Side, limit.Type, limit.Price));

            // The limit price lies the offset beyond the stop: above it to buy, below it to sell.
            dom.Execute(HotKeyAction.StopLimitBuy, 30001);
            dom.Execute(HotKeyAction.StopLimitSell, 29998.5m);
            WaitFor(() => Active(key).Count == 3);
            var stops = Active(key).Where(x => x.Type == OrderType.StopLimit).OrderBy(x => x.Side).Select(x => (x.Side, x.TriggerPrice, x.Price));
            Assert.Equal(new[] { (OrderSide.Buy, 30001m, 30001.3m), (OrderSide.Sell, 29998.5m, 29998.2m) }, stops);
            WaitFor(() => Shown(dom, 30001) == 0.01m && Shown(dom, 29998.5m) == 0.01m);

            dom.Execute(HotKeyAction.CancelSelectedOrder, 29999.5m);
            WaitFor(() => Shown(dom, 29999.5m) == 0);
            Assert.Equal(2, Active(key).Count);

            dom.Execute(HotKeyAction.CancelAllOrders, 0);
            WaitFor(() => dom.Levels.All(x => x.OrdersVolume == 0));
            Assert.Empty(Active(key));
        }
        finally
        {
            Clean(key);
        }
    }

    [Fact]
    public void ALimitPressKeepsItsSideUnlessLimitBuyAndSellShareTheirBinding()
    {
        var key = Key();
        using var dom = OpenDom(key);
        try
        {
            // Bound apart, a sell below the mid price stays a sell and fills at the bid; shared, the
            // row's side makes the same press a buy that rests there.
            dom.Track(HotKeyAction.LimitSellOrder, 29999.5m, false, null);
            dom.Track(HotKeyAction.LimitSellOrder, 29999.5m, true, null);
            WaitFor(() => key.GetUserPosition().Amount == -0.01m && Shown(dom, 29999.5m) == 0.01m);
            Assert.Equal(OrderSide.Buy, Active(key).Single().Side);
        }
        finally
        {
            Clean(key);
        }
    }

    [Fact]
    public void WithGroupedPricesAnOrderShowsAndIsCancelledInTheRowTheBookPutsItsPriceIn()
    {
        var key = Key();
        using var dom = OpenDom(key);
        try
        {
            // Mid price 30000.05: the book puts 29998.4 into the bid row 29998.0.
            dom.Multiplicator = 5;
            dom.Execute(HotKeyAction.StopLimitSell, 29998.4m);
            WaitFor(() => Shown(dom, 29998.0m) == 0.01m);
            dom.Execute(HotKeyAction.CancelSelectedOrder, 29998.0m);
            WaitFor(() => Active(key).Count == 0);
        }
        finally
        {
            Clean(key);
        }
    }

    [Fact]
    public void ReverseTurnsThePositionStopGoesOnTheClosingSideAndCancelPositionClosesIt()
    {
        var key = Key();
        using var dom = OpenDom(key);
        var position = key.GetUserPosition();
        try
        {
            dom.Execute(HotKeyAction.MarketBuyOrder, 0);
            WaitFor(() => position.Amount == 0.01m);
            dom.Execute(HotKeyAction.ReversePosition, 0);
            WaitFor(() => position.Amount == -0.01m && Active(key).Count == 0);

            // Above the price a short's stop is a stop loss; it buys back the whole position.
            dom.Execute(HotKeyAction.SLorTPOrder, 30001);
            WaitFor(() => Active(key).Count == 1);
            var stop = Active(key).Single();
            Assert.Equal((OrderSide.Buy, OrderType.StopLoss, 30001m, 0.01m), (stop.Side, stop.Type, stop.TriggerPrice, stop.Quantity));

            dom.Execute(HotKeyAction.CancelPositionOnMarket, 0);
            WaitFor(() => position.Amount == 0);
        }
        finally
        {
            Clean(key);
        }
    }

    [Fact]
    public void SelectLotAndSelectMultiplicatorReachTheOtherPanels()
    {
        var key = Key();
        using var tab = new TradingTabViewModel();
        tab.SetInstrumentKey(key);
        tab.SetSettings(new TradingTabState { InstrumentKey = key }, true);
        var model = new DomViewModel();
        model.SetInstrumentKey(key);
        var moduleModel = new DomModuleTxViewModel();
        moduleModel.SetInstrumentKey(key);
        tab.AddNewPanels(model, moduleModel);
        var dom = (DomPanelViewModel)tab.Panels.First();
        var module = (DomModulesPanelViewModel)tab.Panels.Last();

        dom.Dom.Execute(HotKeyAction.SelectMultiplicator3, 0);
        Assert.Equal(5, dom.Multiplicator.Multiplicator);
        Assert.Equal(5, module.DomModule.Multiplicator);

        // One of the two picks changes the lot, whichever row was active before.
        var rows = tab.PnlWidget.LotWidget.OrderVolumeRows;
        WaitFor(() => rows.Count == 5);
        dom.Dom.Execute(HotKeyAction.SelectLot1, 0);
        Assert.Equal(rows[0].BaseActive, module.TradingQuantity);
        dom.Dom.Execute(HotKeyAction.SelectLot2, 0);
        Assert.Equal(rows[1].BaseActive, module.TradingQuantity);
    }
}
