/*
 * Checks the lot converters, the lot calculation and range services, and the lot, PnL and balance
 * view models against one simulated exchange. The converters and services get fixed LotMarketData,
 * while the view models read securities, positions and balances from the shared connector.
 * SimExchange builds that connector once and installs a queueing SynchronizationContext on the
 * calling thread. Eventually drains that queue while it retries an assertion, so reports the
 * exchange delivers later reach the view models before each check. Every class in the Exchange
 * collection runs serially because all of them change the same exchange, positions and saved
 * settings.
 */
using System.Collections.Concurrent;
using Exchange;
using WelteZa.Common.Settings;
using WelteZa.Components.PnlWidget;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager;
using WelteZa.TradingTab;

namespace WelteZa.Tests;

/// <summary>
/// The simulated exchange, registered once with the connectors manager as the program's start
/// does, with its timer off; a second connection has no API keys. A test that reaches it here
/// plays the program's UI thread: the view models it makes after that post what the exchange's
/// reports bring to the test's thread, which runs it while it waits in Eventually.
/// </summary>
internal static class SimExchange
{
    /// <summary>
    /// Lazy runs this body once per process, so every test shares one connector with its orders,
    /// positions and balances.
    /// </summary>
    private static readonly Lazy<SimulatedExchange> Main = new(() =>
    {
        ConnectorsManager.Register(new SimulatedExchangeFactory(runTimer: false));
        // The "nokeys" settings entry must exist before the second Register, since NoKeys later
        // looks a connector up by that key.
        CommonSettings.Default<ConnectorSettingsStorage>().TryAdd(new ConnectorSettings { ConnectionKey = new ConnectionKey("nokeys"), ConnectionName = "NoKeys" });
        ConnectorsManager.Register(new SimulatedExchangeFactory(runTimer: false));
        return Get("sim-1");
    });

    public static SimulatedExchange Connector
    {
        get
        {
            // The context goes in before Main.Value, so the connector and any view model made
            // afterwards on this thread capture it; the type check keeps a queue that still holds
            // posts from being replaced.
            if (SynchronizationContext.Current is not TestThreadContext)
                SynchronizationContext.SetSynchronizationContext(new TestThreadContext());
            return Main.Value;
        }
    }

    /// <summary>
    /// Reading Connector first runs the shared setup and installs the test context before the
    /// "nokeys" connector is fetched.
    /// </summary>
    public static SimulatedExchange NoKeys => Connector == null ? null! : Get("nokeys");

    /// <summary>
    /// Single throws unless exactly one security matches the market type and symbol; passing NoKeys
    /// picks the same symbol on the second connection.
    /// </summary>
    public static IInstrumentKey Key(ExchangeType type, string symbol, SimulatedExchange? connector = null)
        => (connector ?? Connector).Securities.Single(x => x.Key.MarketKey.Exchange == type && x.Key.Symbol == symbol).Key;

    private static SimulatedExchange Get(string id) => (SimulatedExchange)ConnectorsManager.GetConnector(new ConnectionKey(id))!;

    /// <summary>
    /// The exchange reports after the call, as a server does: runs what was posted to the test's
    /// thread and retries the assertion until it holds, for at most five seconds.
    /// </summary>
    public static void Eventually(Action assert)
    {
        // Null when this thread never read Connector; then nothing is drained and the loop only
        // retries.
        var context = SynchronizationContext.Current as TestThreadContext;
        var deadline = DateTime.UtcNow.AddSeconds(5);
        while (true)
        {
            // Draining before each try applies reports posted since the last one, so the assertion
            // sees their effect.
            context?.Run();
            try
            {
                assert();
                // A second drain runs callbacks posted while the assertion ran, so they don't
                // carry over into the test's next step.
                context?.Run();
                return;
            }
            catch (Exception) when (DateTime.UtcNow < deadline)
            {
                // Past the deadline the filter is false and the last failure propagates with the
                // assertion's own message; before it, 10 ms pauses keep the loop from spinning.
                Thread.Sleep(10);
            }
        }
    }

    /// <summary>
    /// Holds what is posted to the test's thread until the test runs it.
    /// </summary>
    private sealed class TestThreadContext : SynchronizationContext
    {
        /// <summary>
        /// A concurrent queue, because the exchange posts from its own threads while the test's
        /// thread dequeues.
        /// </summary>
        private readonly ConcurrentQueue<(SendOrPostCallback Callback, object? State)> posted = new();

        /// <summary>
        /// Only Post is queued; Send keeps the base behaviour and runs the callback at once on the
        /// caller's thread.
        /// </summary>
        public override void Post(SendOrPostCallback d, object? state) => posted.Enqueue((d, state));

        public void Run()
        {
            // Callbacks posted while draining are taken in the same loop, so Run returns only with
            // the queue empty.
            while (posted.TryDequeue(out var item))
                item.Callback(item.State);
        }
    }
}

/// <summary>
/// All classes tagged Exchange run one test at a time and never alongside another collection.
/// </summary>
[CollectionDefinition("Exchange", DisableParallelization = true)]
public class ExchangeCollection
{
}

[Collection("Exchange")]
public class PnlWidgetTests
{
    /// <summary>
    /// Price 100, deposits of 2 base and 200 quote, leverage 10, contract size 10; a new instance
    /// per call lets a test change a field without affecting others.
    /// </summary>
    private static LotMarketData Data() => new() { Price = 100, BestAsk = 100, BestBid = 99.9m, MarkPrice = 100, BaseDeposit = 2, QuoteDeposit = 200, Leverage = 10, ContractSize = 10 };

    [Fact]
    public void SpotConverterUsesFullNotionalAndChosenDeposit()
    {
        // Spot quote is the full notional and the deposit is a percentage of the chosen wallet: 2
        // base is 100% of the 2 base deposit, and 1 base is 100 quote, 50% of 200.
        var calc = new SpotLotCalc();
        Assert.Equal(200, calc.BaseToQuote(2, Data()));
        Assert.Equal(100, calc.BaseToDeposit(2, Data(), DepositOption.DepositAsBaseActive));
        Assert.Equal(50, calc.BaseToDeposit(1, Data(), DepositOption.DepositAsQuoteActive));
        Assert.Equal(0.5m, calc.QuoteToBase(50, Data()));
        Assert.Equal(25, calc.QuoteToDeposit(50, Data(), DepositOption.DepositAsQuoteActive));
        // 50% of the base deposit is 1 base; 50% of the quote deposit is 100 quote, which at price
        // 100 is also 1 base.
        Assert.Equal(1, calc.DepositToBase(50, Data(), DepositOption.DepositAsBaseActive));
        Assert.Equal(1, calc.DepositToBase(50, Data(), DepositOption.DepositAsQuoteActive));

        // With zero price and deposits each conversion gives 0 rather than dividing by zero.
        var empty = new LotMarketData();
        Assert.Equal(0, calc.QuoteToBase(50, empty));
        Assert.Equal(0, calc.BaseToDeposit(1, empty, DepositOption.DepositAsBaseActive));
        Assert.Equal(0, calc.DepositToBase(1, empty, DepositOption.DepositAsQuoteActive));
    }

    [Fact]
    public void FuturesConverterCountsMarginWithLeverage()
    {
        // Futures quote is margin, notional over leverage: 2 × 100 / 10 = 20, and 20 is 10% of the
        // 200 quote deposit.
        var calc = new FuturesLotCalc();
        Assert.Equal(20, calc.BaseToQuote(2, Data()));
        Assert.Equal(2, calc.QuoteToBase(20, Data()));
        Assert.Equal(10, calc.BaseToDeposit(2, Data(), DepositOption.DepositAsQuoteActive));
        Assert.Equal(2, calc.DepositToBase(10, Data(), DepositOption.DepositAsQuoteActive));
        Assert.Equal(200, calc.DepositToQuote(10, Data(), DepositOption.DepositAsQuoteActive));
        Assert.Equal(10, calc.QuoteToDeposit(20, Data(), DepositOption.DepositAsQuoteActive));

        var noLeverage = Data();
        noLeverage.Leverage = 0;
        Assert.Equal(0, calc.BaseToQuote(2, noLeverage));
        Assert.Equal(0, calc.QuoteToDeposit(2, noLeverage, DepositOption.DepositAsQuoteActive));
    }

    [Fact]
    public void CoinMarginedConverterCountsContracts()
    {
        // 5 contracts of size 10 at price 100 are 0.5 coin; over leverage 10 that is 0.05 coin,
        // 2.5% of the 2 base deposit.
        var calc = new CoinMLotCalc();
        Assert.Equal(5, calc.BaseToQuote(5, Data()));
        Assert.Equal(5, calc.QuoteToBase(5, Data()));
        Assert.Equal(2.5m, calc.BaseToDeposit(5, Data(), DepositOption.DepositAsBaseActive));
        Assert.Equal(5, calc.DepositToBase(2.5m, Data(), DepositOption.DepositAsBaseActive));
        Assert.Equal(2.5m, calc.QuoteToDeposit(5, Data(), DepositOption.DepositAsBaseActive));

        var noContract = Data();
        noContract.ContractSize = 0;
        Assert.Equal(0, calc.BaseToQuote(5, noContract));
        Assert.Equal(0, calc.DepositToBase(5, noContract, DepositOption.DepositAsBaseActive));
    }

    [Fact]
    public void CalculationServiceRoundsBaseUpToLotStepAndRebuildsRow()
    {
        var key = SimExchange.Key(ExchangeType.FuturesSmartX, "BTCUSDT");
        var data = new LotMarketData { Price = 30000, QuoteDeposit = 10000, Leverage = 10 };
        var service = new LotCalculationService(data);
        var row = new LotWidgetItemSettings { QuoteActive = 31.55m };

        // Before Initialize there is no security, and the row is left alone.
        service.ByQuoteActive(row);
        Assert.Equal(0, row.BaseActive);

        service.Initialize(key, key.GetSecurity());
        // Rounding goes up to the step, never down: 0.1234 becomes 0.124 at step 0.001.
        Assert.Equal(0.124m, service.RoundBaseActive(0.1234m, 0.001m));

        // 31.55 × 10 / 30000 = 0.0105 base, rounded up to 0.011; the row is then rebuilt from the
        // base: 0.011 × 30000 / 10 = 33 quote, which is 0.33% of 10000.
        service.ByQuoteActive(row);
        Assert.Equal(0.011m, row.BaseActive);
        Assert.Equal(33, row.QuoteActive);
        Assert.Equal(0.33m, row.DepositPercentage);

        // 1% of 10000 is 100 margin, 100 × 10 / 30000 = 0.0333 rounded up to 0.034, which maps
        // back to 102, or 1.02%.
        row.DepositPercentage = 1;
        service.ByDepositPercentage(row);
        Assert.Equal(0.034m, row.BaseActive);
        Assert.Equal(1.02m, row.DepositPercentage);
    }

    [Fact]
    public void RangeCalcGivesMaxPerMarketTypeAndMinLot()
    {
        var futures = SimExchange.Key(ExchangeType.FuturesSmartX, "BTCUSDT");
        var coinM = SimExchange.Key(ExchangeType.CoinMSmartX, "BTCUSD");
        var spot = SimExchange.Key(ExchangeType.SpotSmartX, "BTCUSDT");
        var security = futures.GetSecurity();

        // Spot buys what the quote deposit pays at the ask, 200 / 100 = 2, and sells the base
        // deposit of 2; the futures and coin-margined maxima differ by side.
        var spotMax = LotRangeCalc.CalcMax(Data(), spot.GetSecurity(), spot);
        Assert.Equal((2m, 2m), (spotMax.MaxBuy, spotMax.MaxSell));
        var futuresMax = LotRangeCalc.CalcMax(Data(), security, futures);
        Assert.Equal((19.890m, 20.020m), (futuresMax.MaxBuy, futuresMax.MaxSell));
        var coinMax = LotRangeCalc.CalcMax(Data(), coinM.GetSecurity(), coinM);
        Assert.Equal((201m, 199m), (coinMax.MaxBuy, coinMax.MaxSell));
        Assert.Equal(0, LotRangeCalc.CalcMax(new LotMarketData(), security, futures).MaxBuy);

        Assert.Equal(1, LotRangeCalc.CalcMin(Data(), coinM.GetSecurity(), coinM));
        // The futures minimum is the 0.001 step at 30000 but 0.002 at 3000, so it depends on price
        // as well as the step.
        Assert.Equal(0.001m, LotRangeCalc.CalcMin(new LotMarketData { Price = 30000 }, security, futures));
        Assert.Equal(0.002m, LotRangeCalc.CalcMin(new LotMarketData { Price = 3000 }, security, futures));
    }

    [Fact]
    public void LotWidgetBuildsRowsFromFirstMinLotAndSavesThemPerInstrument()
    {
        var key = SimExchange.Key(ExchangeType.SpotSmartX, "BTCUSDT");
        using var widget = new LotWidgetViewModel();
        // IsInitialized is awaited with Eventually because the widget is filled from reports
        // posted to this thread.
        widget.SetInstrumentKey(key);

        // Mid 30000.05 rounds to 30000.1; 5 / 30000.1 rounds up to 0.0002.
        SimExchange.Eventually(() => Assert.True(widget.IsInitialized));
        Assert.Equal(0.0002m, widget.MinLot);
        // Five rows are whole multiples of the minimum lot, and the first is selected by default.
        Assert.Equal(new[] { 0.0002m, 0.0004m, 0.0006m, 0.0008m, 0.001m }, widget.OrderVolumeRows.Select(x => x.BaseActive));
        Assert.Same(widget.OrderVolumeRows[0], widget.SelectedOrderVolumeRow);
        Assert.Equal(6m, widget.OrderVolumeRows[0].QuoteActive);

        // An oversize base is clamped to the maximum, here 100.
        widget.OrderVolumeRows[2].BaseActive = 0.005m;
        widget.OrderVolumeRows[1].BaseActive = 1000;
        Assert.Equal(100, widget.OrderVolumeRows[1].BaseActive);
        widget.SelectedOrderVolumeRow = null!;
        widget.SetByIndex(2);

        // A fresh widget on the same key restores the saved row value and active flag, and the
        // storage still holds five items for the key.
        using var second = new LotWidgetViewModel();
        second.SetInstrumentKey(key);
        SimExchange.Eventually(() => Assert.True(second.IsInitialized));
        Assert.Equal(0.005m, second.OrderVolumeRows[2].BaseActive);
        Assert.True(second.OrderVolumeRows[2].IsActive);
        Assert.Equal(5, new LotWidgetSettingsStorage().GetOrCreate(key).Items.Count());
    }

    [Fact]
    public void PnlTextAndSignInBothModes()
    {
        var exchange = SimExchange.Connector;
        var key = SimExchange.Key(ExchangeType.FuturesSmartX, "BTCUSDT");
        // The price is set before the tab opens, so the market buy below fills at the ask of
        // 30000.1.
        exchange.SetPrice(key, 30000);
        // The widget as the trading tab holds it; the tab's command switches the mode.
        using var tab = new TradingTabViewModel();
        var pnl = tab.PnlWidget;
        tab.SetInstrumentKey(key);
        Assert.Equal("0.000", pnl.PnlAbsoluteText);

        new ExchangeOrder(key, OrderSide.Buy) { Type = OrderType.Market, Quantity = 0.1m }.OrderInit();
        try
        {
            SimExchange.Eventually(() => Assert.Equal(PositionSide.Long, pnl.PositionSide));
            // 0.1 × (30300.1 − 30000.1) = +30.000; 30 over the 3000.01 notional rounds to +1.00%,
            // and the switched mode shows ten times that.
            exchange.SetPrice(key, 30300.1m);
            SimExchange.Eventually(() => Assert.Equal("+30.000", pnl.PnlAbsoluteText));
            Assert.Equal("+1.00%", pnl.PnlPercentageText);
            tab.PnlModeCommand.Execute(null);
            Assert.Equal("+10.00%", pnl.PnlPercentageText);
            Assert.True(pnl.IsPnlPositive);

            // 300 below the fill gives −30.000, and the negative sign turns IsPnlPositive off.
            exchange.SetPrice(key, 29700.1m);
            SimExchange.Eventually(() => Assert.Equal("-30.000", pnl.PnlAbsoluteText));
            Assert.Equal("-10.00%", pnl.PnlPercentageText);
            Assert.False(pnl.IsPnlPositive);

            // Another instrument, with no position reported for it, shows none.
            tab.SetInstrumentKey(SimExchange.Key(ExchangeType.FuturesSmartX, "BTCUSDT", SimExchange.NoKeys));
            SimExchange.Eventually(() => Assert.Equal((PositionSide.None, 0m, "0.000"), (pnl.PositionSide, pnl.PositionAmount, pnl.PnlAbsoluteText)));
            // Back on the first key the open position shows again.
            tab.SetInstrumentKey(key);
            SimExchange.Eventually(() => Assert.Equal("-30.000", pnl.PnlAbsoluteText));
        }
        finally
        {
            // Closing in finally lets later tests start flat even when an assertion failed.
            key.GetUserPosition().ClosePosition();
        }
        SimExchange.Eventually(() => Assert.Equal((PositionSide.None, "0.000"), (pnl.PositionSide, pnl.PnlAbsoluteText)));
    }

    [Fact]
    public void PnlWarnsOfNoConnectionBeforeMissingApiKeys()
    {
        var noKeys = SimExchange.NoKeys;
        using var pnl = new PnlWigdetViewModel();
        pnl.SetInstrumentKey(SimExchange.Key(ExchangeType.FuturesSmartX, "BTCUSDT", noKeys));
        // A connected connector without API keys shows the no-keys message.
        Assert.Same(LanguagePnlWidgetKeys.NoApiKeysKey, pnl.MessageKey);

        // While disconnected the no-connection message replaces it, so connection state is checked
        // first; reconnecting brings the no-keys message back.
        noKeys.Disconnect();
        Assert.Same(LanguagePnlWidgetKeys.NoConnectionKey, pnl.MessageKey);
        noKeys.Connect();
        Assert.Same(LanguagePnlWidgetKeys.NoApiKeysKey, pnl.MessageKey);

        // A key on the connection that has keys clears the message.
        pnl.SetInstrumentKey(SimExchange.Key(ExchangeType.FuturesSmartX, "BTCUSDT"));
        Assert.Null(pnl.MessageKey);
    }

    [Fact]
    public void BalancesUpdateOnlyTheEnabledSides()
    {
        // Coin-margined balances are kept in the base asset only.
        var key = SimExchange.Key(ExchangeType.SpotSmartX, "BTCUSDT");
        using var coinM = new UserBalanceViewModel();
        coinM.SetInstrumentKey(SimExchange.Key(ExchangeType.CoinMSmartX, "BTCUSD"));
        SimExchange.Eventually(() => Assert.Equal("1.0", coinM.BaseActiveBalance));
        // Coin-margined balances leave the quote side as the localized not-available text.
        Assert.Equal(LanguagePnlWidgetKeys.NotAvailableKey.Localize(), coinM.QuoteActiveBalance);

        using var spot = new UserBalanceViewModel();
        spot.SetInstrumentKey(key);
        SimExchange.Eventually(() => Assert.Equal("1.0", spot.BaseActiveBalance));
        // The expected quote text comes from the live free balance rounded to 0.1, not a fixed
        // figure.
        SimExchange.Eventually(() => Assert.Equal(WelteZa.Common.DecimalExtensions.RoundToStep(key.GetUserBalance().Free, 0.1m).ToString(), spot.QuoteActiveBalance));
    }
}
