/*
 * Checks the texts and levels of the toasts that ToastNotificationsService raises for connector
 * and order reports. Record swaps the toast service's view factory for one that keeps texts
 * containing a given part, runs an action, and waits until enough of them have come. The
 * notifications service exists only during that call. The last test formats hand-built orders and
 * messages with no exchange involved.
 */
using WelteZa.Connectors.Common;
using WelteZa.ToastNotifications;
using WelteZa.UI.Kit.Toasts;

namespace WelteZa.Tests;

[Collection("Exchange")]
public class ToastNotificationsTests
{
    /// <summary>
    /// Records the toasts instead of opening their windows.
    /// </summary>
    private sealed class ToastView : IToastView
    {
        /// <summary>
        /// Place and Close do nothing, so no window is shown or moved.
        /// </summary>
        public ToastView(ToastLevel level, ToastCategory category, string text) => Toast = (level, category, text);

        public (ToastLevel Level, ToastCategory Category, string Text) Toast { get; }

        public void Place(int index)
        {
        }

        public void Close()
        {
        }
    }

    /// <summary>
    /// The toasts whose text holds the given part, once as many as expected have come.
    /// </summary>
    private static List<(ToastLevel Level, ToastCategory Category, string Text)> Record(string part, int count, Action action)
    {
        // Locked because the factory can run on the exchange's threads while the test reads the
        // list.
        var shown = new List<(ToastLevel, ToastCategory, string)>();
        var service = (ToastService)ToastService.Instance;
        service.CreateView = (_, level, category, text) =>
        {
            lock (shown)
            {
                // Filtering on the part keeps toasts about other instruments or connections out of
                // the result.
                if (text.Contains(part))
                    shown.Add((level, category, text));
            }
            return new ToastView(level, category, text);
        };
        // The notifications service is disposed when Record returns, after the copy below is
        // taken.
        using var notifications = new ToastNotificationsService();
        action();
        // count is a lower bound: further matching toasts that arrive before the copy are kept
        // too.
        SimExchange.Eventually(() => Assert.True(shown.Count >= count));
        lock (shown)
            return shown.ToList();
    }

    [Fact]
    public void ConnectorMessagesToastConnectedDisconnectedAndInvalidKeys()
    {
        var noKeys = SimExchange.NoKeys;
        // Disconnect and Connect give three toasts, and the invalid-keys warning comes before the
        // connected message.
        var shown = Record("[NoKeys]", 3, () =>
        {
            noKeys.Disconnect();
            noKeys.Connect();
        });

        Assert.Equal(new[]
        {
            (ToastLevel.Info, ToastCategory.Connectors, "[NoKeys] MessageDisconnectedKey"),
            (ToastLevel.Warning, ToastCategory.Connectors, "[NoKeys] InvalidApiKeysKey"),
            (ToastLevel.Success, ToastCategory.Connectors, "[NoKeys] MessageConnectedKey"),
        }, shown);
    }

    [Fact]
    public void OrderMessagesToastTheirStatusAndRefusals()
    {
        var exchange = SimExchange.Connector;
        var key = SimExchange.Key(ExchangeType.SpotSmartX, "ETHUSDT");
        exchange.SetPrice(key, 2000);
        var shown = Record("ETHUSDT", 6, () =>
        {
            // The buy limit at 1990 rests while the price is 2000 and fills once it drops to 1989,
            // giving New and then Filled.
            new ExchangeOrder(key, OrderSide.Buy) { Price = 1990, Quantity = 0.01m }.OrderInit();
            exchange.SetPrice(key, 1989);
            new ExchangeOrder(key, OrderSide.Sell) { Type = OrderType.StopMarket, TriggerPrice = 1900, Quantity = 0.01m }.OrderInit();
            // Waiting until the stop order is listed makes Last() cancel the stop, not the limit.
            SimExchange.Eventually(() => Assert.Equal(OrderType.StopMarket, key.GetUserOrders().Orders.Last().Type));
            key.GetUserOrders().Orders.Last().OrderClose();
            // A zero trigger price and a 900 ETH market buy are refused, each toasting a warning
            // with its reason.
            new ExchangeOrder(key, OrderSide.Buy) { Type = OrderType.StopMarket, TriggerPrice = 0, Quantity = 0.01m }.OrderInit();
            new ExchangeOrder(key, OrderSide.Buy) { Type = OrderType.Market, Quantity = 900 }.OrderInit();
        });

        Assert.Equal(new[]
        {
            "[Simulated] BuyKey LimitKey\n@1990 QuantityKey 0.01 ETHUSDT NewKey",
            "[Simulated] BuyKey LimitKey\n@1990 QuantityKey 0.01 ETHUSDT FilledKey",
            "[Simulated] StopMarketKey SellKey\nQuantityKey 0.01 ETHUSDT NewKey TriggerKey @1900",
            "[Simulated] StopMarketKey SellKey\nQuantityKey 0.01 ETHUSDT CanceledKey TriggerKey @1900",
            "[Simulated] ETHUSDT: Invalid price",
            "[Simulated] ETHUSDT: Insufficient balance",
        }, shown.Select(x => x.Text));
        Assert.All(shown.Take(4), x => Assert.Equal((ToastLevel.Info, ToastCategory.Orders), (x.Level, x.Category)));
        Assert.All(shown.Skip(4), x => Assert.Equal(ToastLevel.Warning, x.Level));
    }

    [Fact]
    public void OrderTextsPerTypeAndLevels()
    {
        var key = SimExchange.Key(ExchangeType.FuturesSmartX, "BTCUSDT");
        // Each order is a sell with price 100, trigger 90, quantity 10 and 3 executed at 101, so
        // each text shows which fields its type and status include.
        UserOrder Order(OrderType type, OrderStatus status) =>
            new(new OrderKey(key, 1), new ExchangeOrder(key, OrderSide.Sell) { Type = type, Price = 100, TriggerPrice = 90, Quantity = 10 })
            { Status = status, ExecutedQuantity = 3, ExecutedPrice = 101 };

        // A partly filled limit shows executed over total; a filled market order shows the
        // executed price and quantity; a new market order shows only the quantity.
        Assert.Equal("[C] SellKey LimitKey\n@100 QuantityKey 3/10 BTCUSDT PartiallyFilledKey", Order(OrderType.Limit, OrderStatus.PartiallyFilled).CreateToastMessage("C"));
        Assert.Equal("[C] SellKey MarketKey\n@101 QuantityKey 3 BTCUSDT FilledKey", Order(OrderType.Market, OrderStatus.Filled).CreateToastMessage("C"));
        Assert.Equal("[C] SellKey MarketKey\nQuantityKey 10 BTCUSDT NewKey", Order(OrderType.Market, OrderStatus.New).CreateToastMessage("C"));
        // Stop types put the type before the side and add the trigger; take-profit and stop-loss
        // show neither price nor quantity.
        Assert.Equal("[C] StopLimitKey SellKey\n@100 QuantityKey 10 BTCUSDT ExpiredKey TriggerKey @90", Order(OrderType.StopLimit, OrderStatus.Expired).CreateToastMessage("C"));
        Assert.Equal("[C] TakeProfitKey SellKey BTCUSDT RejectedKey TriggerKey @90", Order(OrderType.TakeProfit, OrderStatus.Rejected).CreateToastMessage("C"));
        Assert.Equal("[C] StopLossKey SellKey BTCUSDT NewKey TriggerKey @90", Order(OrderType.StopLoss, OrderStatus.New).CreateToastMessage("C"));
        Assert.Equal("[C] StopMarketKey SellKey\nQuantityKey 10 BTCUSDT TriggeredKey TriggerKey @90", Order(OrderType.StopMarket, OrderStatus.Triggered).CreateToastMessage("C"));

        // With no code or exception the level is Info; code 401 gives Warning and an inner
        // exception Error.
        Assert.Equal(ToastLevel.Info, new CommonServiceMessage().GetLevel());
        Assert.Equal(ToastLevel.Warning, new CommonServiceMessage { Code = 401 }.GetLevel());
        Assert.Equal(ToastLevel.Error, new CommonServiceMessage { InnerException = new IOException() }.GetLevel());
    }
}
