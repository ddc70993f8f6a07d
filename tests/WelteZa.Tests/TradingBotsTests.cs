/*
 * Runs grid bots on futures BTCUSDT of the shared simulated connector and checks their orders,
 * fills, stop behaviour, statistics and files, plus the bots table, the step suggestion and file
 * loading. NewBot resets the price and position so every test starts from the same book. Cleanup
 * cancels the bot's orders, closes the position and restores TradingBotsManager's static stop
 * flags, which would otherwise carry into the next test. Active reads only the resting orders of
 * one bot's strategy, so manual orders and other bots' orders are ignored.
 */
using WelteZa.Common.Services;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.TradingBots;

namespace WelteZa.Tests;

[Collection("Exchange")]
public class TradingBotsTests
{
    private static IInstrumentKey Futures => SimExchange.Key(ExchangeType.FuturesSmartX, "BTCUSDT");

    /// <summary>
    /// The bot's resting orders as (side, price), lowest price first.
    /// </summary>
    private static (OrderSide, decimal)[] Active(TradingBotSettings bot) => bot.InstrumentKey!.GetUserOrders().Orders
        .Where(x => x.IsOrderStrategy(bot.StrategyId) && x.IsOrderActive())
        .Select(x => (x.Side, x.Price)).OrderBy(x => x.Price).ToArray();

    /// <summary>
    /// A grid bot on futures BTCUSDT at price 30000 (ask 30000.1, step 0.1) with no position.
    /// </summary>
    private static GridBotSettings NewBot(int stepBuy = 25, int stepSell = 25)
    {
        // At 30000 the ask is 30000.1, so a step of 25 ticks of 0.1 is 2.5 in price.
        SimExchange.Connector.SetPrice(Futures, 30000m);
        Futures.GetUserPosition().ClosePosition();
        return new GridBotSettings(Futures) { GridQuantityBuy = 0.001m, GridQuantitySell = 0.001m, GridStepBuy = stepBuy, GridStepSell = stepSell };
    }

    private static void Cleanup(TradingBotSettings bot)
    {
        bot.InstrumentKey!.GetUserOrders().Orders.Where(x => x.IsOrderStrategy(bot.StrategyId)).OrdersClose();
        bot.InstrumentKey.GetUserPosition().ClosePosition();
        // The defaults are cancel orders on stop and keep the position.
        TradingBotsManager.CancelOrdersOnStop = true;
        TradingBotsManager.ClosePositionOnStop = false;
    }

    [Fact]
    public void GridRunPlacesFirstOrdersThenNextOrdersInTheBandAndCancelsOnStop()
    {
        var bot = NewBot();
        // Sells above 30003 are not placed.
        bot.HighestStopPrice = 30003m;
        var service = bot.GetService();
        // The first report of a manual order stops the bot before the bot's own handler gets it,
        // as a report in flight at Stop does.
        var stops = 0;
        // Registered before Start, so on the first manual report Stop runs before the bot's
        // handler sees it; stops makes it run only once.
        using var stopper = Futures.GetUserOrders().Changed(x => { if (x.ClientOrderId == "manual" && stops++ == 0) service.Stop(); });
        try
        {
            service.Start();
            // The first orders sit one step either side of the ask: 30000.1 − 2.5 and 30000.1 +
            // 2.5.
            SimExchange.Eventually(() => Assert.Equal(new[] { (OrderSide.Buy, 29997.6m), (OrderSide.Sell, 30002.6m) }, Active(bot)));

            // The buy fills: two buys step down; sells step up from the fill, skipping the taken
            // level and the levels above the highest stop price.
            SimExchange.Connector.SetPrice(Futures, 29997.5m);
            // The buy fills at 29997.6: buys follow at 29995.1 and 29992.6, a sell at 30000.1 one
            // step above the fill joins 30002.6, and 30005.1 is left out as it lies above 30003.
            SimExchange.Eventually(() => Assert.Equal(new[] { (OrderSide.Buy, 29992.6m), (OrderSide.Buy, 29995.1m), (OrderSide.Sell, 30000.1m), (OrderSide.Sell, 30002.6m) }, Active(bot)));
            Assert.Equal(0.001m, Futures.GetUserPosition().Amount);

            Futures.OrderCreateLimit(OrderSide.Buy, 29000m, 0.001m, "manual").OrderInit();
            // Stopping cancels every resting bot order but keeps the 0.001 position, since closing
            // on stop is off by default.
            SimExchange.Eventually(() => Assert.Empty(Active(bot)));
            Assert.Equal(0.001m, Futures.GetUserPosition().Amount);

            // The bot cancels only its own orders: a later manual order is reported after the
            // first one, which is still active.
            Futures.OrderCreateLimit(OrderSide.Buy, 29000m, 0.001m, "manual").OrderInit();
            // Two manual orders stay active, which shows Stop touched only the bot's own orders.
            SimExchange.Eventually(() => Assert.Equal(2, Futures.GetUserOrders().Orders.Count(x => x.ClientOrderId == "manual" && x.IsOrderActive())));
        }
        finally
        {
            Futures.GetUserOrders().Orders.Where(x => x.ClientOrderId == "manual").OrdersClose();
            Cleanup(bot);
        }
    }

    [Fact]
    public void GridStopClosesThePositionAndKeepsOrdersAsSet()
    {
        var bot = NewBot();
        var service = bot.GetService();
        TradingBotsManager.CancelOrdersOnStop = false;
        TradingBotsManager.ClosePositionOnStop = true;
        try
        {
            service.Start();
            SimExchange.Eventually(() => Assert.Equal(2, Active(bot).Length));
            SimExchange.Connector.SetPrice(Futures, 29997.5m);
            // Without a stop price all three sells stand after the fill, two buys below them.
            SimExchange.Eventually(() => Assert.Equal(5, Active(bot).Length));
            var resting = Active(bot);
            service.Stop();
            // With ClosePositionOnStop set, the position is already flat when Stop returns.
            Assert.Equal(0m, Futures.GetUserPosition().Amount);

            // The closing market order is reported after anything that Stop did to the bot's orders.
            SimExchange.Eventually(() => Assert.Equal((OrderType.Market, OrderStatus.Filled), (Futures.GetUserOrders().Orders.Last().Type, Futures.GetUserOrders().Orders.Last().Status)));
            // With CancelOrdersOnStop off, the resting set is exactly as it was before Stop.
            Assert.Equal(resting, Active(bot));
        }
        finally
        {
            Cleanup(bot);
        }
    }

    [Fact]
    public void GridOrderCapCancelsTheFarthestOrderWithAsymmetricSteps()
    {
        // Unequal steps keep one resting order a side.
        var bot = NewBot(stepBuy: 25, stepSell: 50);
        var service = bot.GetService();
        try
        {
            service.Start();
            // The buy is 2.5 below the ask and the sell 5.0 above it.
            SimExchange.Eventually(() => Assert.Equal(new[] { (OrderSide.Buy, 29997.6m), (OrderSide.Sell, 30007.6m) }, Active(bot)));

            // Each fill adds a nearer sell, and the farther one is cancelled, from the first orders on.
            SimExchange.Connector.SetPrice(Futures, 29997.5m);
            // The fill at 29997.6 adds a buy 2.5 lower and a sell 5.0 above it at 30002.6, and the
            // farther 30007.6 is cancelled, leaving one order a side.
            SimExchange.Eventually(() => Assert.Equal(new[] { (OrderSide.Buy, 29995.1m), (OrderSide.Sell, 30002.6m) }, Active(bot)));
            SimExchange.Connector.SetPrice(Futures, 29995.0m);
            // The same at 29995.1: the sell at 30000.1 replaces 30002.6.
            SimExchange.Eventually(() => Assert.Equal(new[] { (OrderSide.Buy, 29992.6m), (OrderSide.Sell, 30000.1m) }, Active(bot)));
        }
        finally
        {
            service.Stop();
            Cleanup(bot);
        }
    }

    [Fact]
    public void GridJumpPastSeveralOrdersFillsEachOnce()
    {
        var bot = NewBot();
        var service = bot.GetService();
        try
        {
            service.Start();
            SimExchange.Eventually(() => Assert.Equal(2, Active(bot).Length));
            SimExchange.Connector.SetPrice(Futures, 29997.5m);
            SimExchange.Eventually(() => Assert.Equal(new[] { (OrderSide.Buy, 29992.6m), (OrderSide.Buy, 29995.1m), (OrderSide.Sell, 30000.1m), (OrderSide.Sell, 30002.6m), (OrderSide.Sell, 30005.1m) }, Active(bot)));

            // The jump crosses both buys at once; the next buy at the new ask fills as it is placed.
            // Then five buys rest below and nine sells above.
            SimExchange.Connector.SetPrice(Futures, 29990m);
            SimExchange.Eventually(() => Assert.Equal((5, 9), (Active(bot).Count(x => x.Item1 == OrderSide.Buy), Active(bot).Count(x => x.Item1 == OrderSide.Sell))));
            var filled = Futures.GetUserOrders().Orders.Where(x => x.IsOrderStrategy(bot.StrategyId) && x.IsOrderFullFilled()).ToList();
            // Each crossed buy fills once, in the order the price passed it, and 29990.1 is the
            // buy that filled as it was placed.
            Assert.Equal(new[] { 29997.6m, 29995.1m, 29992.6m, 29990.1m }, filled.Select(x => x.ExecutedPrice));
            Assert.Equal(4, bot.Statistic.DealsCount);
            // Four fills of 0.001 each.
            Assert.Equal(0.004m, Futures.GetUserPosition().Amount);
        }
        finally
        {
            service.Stop();
            Cleanup(bot);
        }
    }

    [Fact]
    public void FillsAddUpToTheStatisticWhichIsSavedWithTheBot()
    {
        var bot = NewBot();
        var service = bot.GetService();
        try
        {
            service.Start();
            SimExchange.Eventually(() => Assert.Equal(2, Active(bot).Length));
            SimExchange.Connector.SetPrice(Futures, 29997.5m);
            SimExchange.Eventually(() => Assert.Contains((OrderSide.Sell, 30000.1m), Active(bot)));
            SimExchange.Connector.SetPrice(Futures, 30000.1m);
            // The sell at 30000.1 fills and closes the round trip; the bot then rests four orders
            // a side around that fill.
            SimExchange.Eventually(() => Assert.Equal(new[] { (OrderSide.Buy, 29990.1m), (OrderSide.Buy, 29992.6m), (OrderSide.Buy, 29995.1m), (OrderSide.Buy, 29997.6m), (OrderSide.Sell, 30002.6m), (OrderSide.Sell, 30005.1m), (OrderSide.Sell, 30007.6m), (OrderSide.Sell, 30010.1m) }, Active(bot)));
            service.Stop();

            var statistic = bot.Statistic;
            Assert.Equal(2, statistic.DealsCount);
            Assert.Equal(0.002m, statistic.TotalVolume);
            Assert.Equal(0m, statistic.BotPosition);
            // PnL is the gain times quantity, (30000.1 − 29997.6) × 0.001 = 0.0025, with
            // commission kept apart.
            Assert.Equal(0.0025m, statistic.TotalPnl);
            // Turnover sums each fill's notional, 0.001 × 29997.6 and 0.001 × 30000.1; commission
            // is 0.0002 of it.
            Assert.Equal(29.9976m + 30.0001m, statistic.Turnover);
            Assert.Equal((29.9976m + 30.0001m) * 0.0002m, statistic.Commission);
            Assert.True(statistic.LastStartTime > 0);

            bot.AlwaysInPosition = false;
            TradingBotsManager.Save(bot);
            // The statistic is saved by its own call, after the bot's settings, so both are on
            // disk before loading.
            statistic.FileSave();
            var loaded = new GridBotSettings();
            Assert.True(loaded.LoadFile(bot.FileName!));
            Assert.Equal(bot.StrategyId, loaded.StrategyId);
            Assert.False(loaded.AlwaysInPosition);
            Assert.Equal(0.0025m, loaded.Statistic.TotalPnl);
            Assert.Equal(2, loaded.Statistic.DealsCount);

            // A reset zeroes every total.
            statistic.Reset();
            Assert.Equal((0, 0m, 0m, 0m, 0m), (statistic.DealsCount, statistic.TotalVolume, statistic.TotalPnl, statistic.Commission, statistic.Turnover));
        }
        finally
        {
            TradingBotsManager.Remove(bot);
            Cleanup(bot);
        }
    }

    [Fact]
    public void TableSavesCopiesAndRemovesBots()
    {
        var bot = NewBot();
        var table = new TradingBotsTableViewModel();
        bot.GridStepBuy = 40;
        TradingBotsManager.Save(bot);
        // Save adds a row named after market and symbol, of type "SGB", and writes the bot's file.
        var row = Assert.Single(table.Items, x => x.Settings == bot);
        Assert.Equal("SmartX-F BTCUSDT", row.Name);
        Assert.Equal("SGB", row.BotType);
        Assert.True(File.Exists(bot.FileName));

        // The copy gets a new strategy id, a ".copy" name, the same steps and its own file.
        row.BotSettingsCopyCommand.Execute(null);
        var copy = Assert.Single(table.Items, x => x.Name == "SmartX-F BTCUSDT.copy");
        var copied = (GridBotSettings)copy.Settings;
        Assert.NotEqual(bot.StrategyId, copied.StrategyId);
        Assert.Equal(40, copied.GridStepBuy);
        Assert.True(File.Exists(copied.FileName));

        // A running bot can't be removed; the start/stop button hears each change of state.
        var startStop = (StartStopCommand)row.BotStartStopCommand;
        var running = new List<bool>();
        // Each change of IsRunning is recorded, so the list shows the exact sequence true, false.
        startStop.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(StartStopCommand.IsRunning)) running.Add(startStop.IsRunning); };
        row.BotStartStopCommand.Execute(null);
        // Remove is disabled while the bot runs.
        Assert.False(row.BotSettingsRemoveCommand.CanExecute(null));
        SimExchange.Eventually(() => Assert.Equal(2, Active(bot).Length));
        row.BotStartStopCommand.Execute(null);
        Assert.Equal(new[] { true, false }, running);
        // Cleanup goes before removal so the stopped bot leaves no orders or position.
        Cleanup(bot);

        // Removing deletes both files and drops the bot from the manager.
        row.BotSettingsRemoveCommand.Execute(null);
        copy.BotSettingsRemoveCommand.Execute(null);
        Assert.DoesNotContain(table.Items, x => x.Settings == bot || x.Settings == copied);
        Assert.False(File.Exists(bot.FileName));
        Assert.False(File.Exists(copied.FileName));
        Assert.DoesNotContain(TradingBotsManager.GetItems(), x => x == bot);
        table.Dispose();
    }

    [Fact]
    public void TableRowStartsWithTheStateOfTheAlreadyConnectedConnector()
    {
        var bot = NewBot();
        TradingBotsManager.Save(bot);
        var table = new TradingBotsTableViewModel();
        try
        {
            // A row made after the connector connected starts in the Connected state.
            Assert.Equal(CommonServiceState.Connected, Assert.Single(table.Items, x => x.Settings == bot).State);
        }
        finally
        {
            table.Dispose();
            TradingBotsManager.Remove(bot);
        }
    }

    /// <summary>
    /// The settings view model is a host of a WPF window and can't load here; its warning compares
    /// the steps with this minimum, and its suggestion buttons are these commands.
    /// </summary>
    [Fact]
    public void MinimumStepCoversTheRoundTripCommissionAndTheSuggestionClearsIt()
    {
        // 30000 * 0.0002 * 2 + 5 * 0.1 = 12.5; a zero rate takes the maker rate (0.0002 here).
        Assert.Equal(12.5m, Futures.GetMinStepIncrement(30000m, 0.0002m));
        // Leaving out the rate takes the maker rate, the same 0.0002 here; 0.0004 gives 30000 ×
        // 0.0004 × 2 + 0.5 = 24.5, and a zero price gives 0.
        Assert.Equal(12.5m, Futures.GetMinStepIncrement(30000m));
        Assert.Equal(24.5m, Futures.GetMinStepIncrement(30000m, 0.0004m));
        Assert.Equal(0m, Futures.GetMinStepIncrement(0m, 0.0002m));

        var step = 25;
        var suggestion = new SettingsStepSuggestionCommand(x => step = x);
        suggestion.SetInstrumentKey(Futures);
        // Without a minimum the suggestion can't execute, and executing anyway leaves the step at
        // 25.
        Assert.False(suggestion.CanExecute(null));
        suggestion.Execute(null);
        Assert.Equal(25, step);

        // 12.5 * 3.25 = 40.625, so 407 steps of 0.1.
        suggestion.SetMinStep(12.5m);
        suggestion.Execute(null);
        Assert.Equal(407, step);
        // StepToIncrement confirms that 407 ticks meet the 12.5 minimum.
        Assert.True(Futures.StepToIncrement(step) >= 12.5m);
    }

    [Fact]
    public void EntryOrderGoesToTheSideThatHasAGridQuantity()
    {
        var bot = NewBot();
        bot.InitQuantity = 0.002m;
        // With no buy grid quantity, the entry goes to the sell side at the ask 30000.1 with the
        // whole InitQuantity.
        bot.GridQuantityBuy = 0m;
        var service = bot.GetService();
        try
        {
            service.Start();
            SimExchange.Eventually(() =>
            {
                var entry = Assert.Single(Futures.GetUserOrders().Orders, x => x.IsOrderStrategy(bot.StrategyId) && x.IsOrderActive());
                Assert.Equal((OrderSide.Sell, 30000.1m, 0.002m), (entry.Side, entry.Price, entry.Quantity));
            });
        }
        finally
        {
            service.Stop();
            Cleanup(bot);
        }
    }

    [Fact]
    public void BadFilesAreSkippedAndIntensityBotsAreNotSaved()
    {
        var bot = NewBot();
        File.WriteAllText(bot.FileName!, "{\"strategyId\":\"SGB1\",\"unknown\":1}");
        // An unknown property fails the load, and so do truncated JSON and a missing file.
        Assert.False(new GridBotSettings().LoadFile(bot.FileName!));
        File.WriteAllText(bot.FileName!, "{\"strategyId\":\"SGB1\"");
        Assert.False(new GridBotSettings().LoadFile(bot.FileName!));
        File.Delete(bot.FileName!);
        Assert.False(new GridBotSettings().LoadFile(bot.FileName!));

        // Intensity bots are neither written to disk nor kept by the manager.
        var intensity = new IntensityBotSettings(Futures);
        TradingBotsManager.Save(intensity);
        Assert.False(File.Exists(intensity.FileName));
        Assert.DoesNotContain(TradingBotsManager.GetItems(), x => x == intensity);
    }
}
