/*
 * Runs a single grid bot on one instrument. Start loads settings into the buy and sell controllers
 * and subscribes to book ticker and order updates, plus position updates when AlwaysInPosition is
 * set. The first ticker that allows it places the opening orders, and after that each strategy
 * order event goes to both controllers, whose follow-up orders are submitted together. Event
 * handling is serialized by locking on the token, and waitingActiveOrders pauses fill and cancel
 * handling from the moment an order enters activation until some order becomes active again. Stop
 * disposes the subscriptions and, depending on manager-wide flags, cancels strategy orders and
 * closes the position.
 */
using WelteZa.Common;
using WelteZa.Connectors.Common;

namespace WelteZa.Connectors.TradingBots;

internal class GridBotService : ITradingBotService
{
    /// <summary>
    /// Holds the subscriptions that Stop disposes, and also serves as the lock for order events.
    /// </summary>
    private readonly DisposableToken token = new(true);

    private readonly GridBotSettings settings;

    private readonly string strategyId;
    private readonly IInstrumentKey instrumentKey;
    private readonly IBookTicker bookTicker;
    private readonly IUserPosition userPosition;
    private readonly IUserBalance userBalance;
    private readonly ISecurity security;

    private TradingBotStatistic? statistic;

    private readonly GridBotOrdersController buyOrders = new(OrderSide.Buy);
    private readonly GridBotOrdersController sellOrders = new(OrderSide.Sell);

    private bool initialized;
    private bool running;
    /// <summary>
    /// Set when an order reports OnActivation and cleared by the next active order.
    /// </summary>
    private bool waitingActiveOrders;

    public GridBotService(GridBotSettings settings)
    {
        this.settings = settings;
        strategyId = settings.StrategyId;
        instrumentKey = settings.InstrumentKey;
        bookTicker = instrumentKey.GetBookTicker();
        userPosition = instrumentKey.GetUserPosition();
        userBalance = instrumentKey.GetUserBalance();
        security = instrumentKey.GetSecurity();
    }

    public TradingBotStatistic? Statistic => statistic;

    internal IInstrumentKey InstrumentKey => instrumentKey;
    internal IBookTicker BookTicker => bookTicker;
    internal IUserPosition UserPosition => userPosition;
    internal IUserBalance UserBalance => userBalance;
    internal ISecurity Security => security;

    /// <summary>
    /// Controllers and statistic are set before the subscriptions are attached, so the handlers
    /// never see them unconfigured; the fill branch dereferences statistic without a check.
    /// </summary>
    public void Start()
    {
        running = true;
        waitingActiveOrders = false;
        buyOrders.SetSettings(settings);
        sellOrders.SetSettings(settings);
        statistic = settings.Statistic;
        statistic.SetTime();
        token.Attach(bookTicker.Changed(BookTickerChanged, true));
        token.Attach(instrumentKey.GetUserOrders().Changed(OrdersChanged));
        if (settings.AlwaysInPosition)
            token.Attach(userPosition.Changed(PositionChanged));
    }

    public void Stop()
    {
        // Clearing running first routes order events raised by the cancellations below into the
        // stopped branch of OrdersChanged. Resetting initialized lets a later Start place opening
        // orders again.
        running = false;
        initialized = false;
        token.Dispose();
        if (TradingBotsManager.CancelOrdersOnStop)
        {
            var bucket = instrumentKey
                .GetUserOrders()
                .GetBucket(x => x.IsOrderStrategy(strategyId));
            bucket.OrdersClose();
            bucket.Dispose();
        }

        if (TradingBotsManager.ClosePositionOnStop)
            userPosition.ClosePosition();

        buyOrders.Clear();
        sellOrders.Clear();
    }

    private void OrdersChanged(IUserOrder order)
    {
        // Strategy orders that report after Stop are closed when the manager is set to cancel on
        // stop.
        if (!running)
        {
            if (TradingBotsManager.CancelOrdersOnStop && order.IsOrderStrategy(strategyId)) order.OrderClose();
            return;
        }

        if (!order.IsOrderStrategy(strategyId)) return;
        
        lock (token)
        {
            // Each controller filters by side, so calling both registers the order once.
            if (order.IsOrderActive())
            {
                waitingActiveOrders = false;
                buyOrders.OrderActive(order);
                sellOrders.OrderActive(order);
                return;
            }

            // Between activation and the next active order, fills and cancels are ignored and
            // tracking stays empty.
            if (waitingActiveOrders) return;

            if (order.IsOrderFullFilled())
            {
                // The list comes from the pool and goes back to it after the non-null orders are
                // submitted together.
                var list = ObjectPool.GetList<IExchangeOrder>();
                list.AddRange(buyOrders.OrderFilled(order));
                list.AddRange(sellOrders.OrderFilled(order));
                list.Where(x => x != null).ToArray().OrdersInit();
                ObjectPool.Return(list);
                statistic!.Update(order);
                return;
            }

            // An order returning to activation wipes both controllers, since their price sets may
            // no longer match the exchange.
            if (order.Status == OrderStatus.OnActivation)
            {
                waitingActiveOrders = true;
                buyOrders.Reconnecting();
                sellOrders.Reconnecting();
                return;
            }

            // Any other state frees the order's price on its side.
            buyOrders.OrderCanceled(order);
            sellOrders.OrderCanceled(order);
        }
    }

    private void BookTickerChanged(IBookTicker ticker)
    {
        if (!running || initialized) return;
        // The flag is set before placing so further ticks skip initialization. For a user price it
        // is reset to the result, and a price that is not on either side of the book retries on
        // the next tick.
        initialized = true;
        if (settings.InitPriceIsMarket)
        {
            InitMarketPrice(ticker);
            return;
        }

        initialized = InitUserPrice(ticker);
    }

    /// <summary>
    /// With no initial quantity, two stop-limit orders trigger at the init price, a buy one step
    /// below and a sell one step above. Example: init 100, increment 0.5, steps 2 and 3 give a buy
    /// at 99 and a sell at 101.5. Otherwise a single order is placed at the init price with its
    /// trigger one increment past it, for example a buy at 100 triggered at 100.5. These orders
    /// bypass OrderCreate and reach the controllers once they become active.
    /// </summary>
    private bool InitUserPrice(IBookTicker ticker)
    {
        var initPrice = settings.InitPrice;
        var increment = security.Price.Increment;
        var book = ticker.GetOrderBookSide(initPrice);
        if (book == OrderBookSide.None) return false;

        if (settings.InitQuantity == decimal.Zero)
        {
            new ExchangeOrder(instrumentKey, OrderSide.Buy)
                {
                    Type = OrderType.StopLimit,
                    TriggerPrice = initPrice,
                    Price = initPrice - settings.GridStepBuy * increment,
                    Quantity = settings.GridQuantityBuy,
                    BookSide = book,
                    ClientOrderId = strategyId
                }
                .OrderInit();

            new ExchangeOrder(instrumentKey, OrderSide.Sell)
                {
                    Type = OrderType.StopLimit,
                    TriggerPrice = initPrice,
                    Price = initPrice + settings.GridStepSell * increment,
                    Quantity = settings.GridQuantitySell,
                    BookSide = book,
                    ClientOrderId = strategyId
                }
                .OrderInit();
            return true;
        }

        var initSide = settings.InitOrderSide;
        new ExchangeOrder(instrumentKey, initSide)
            {
                Type = OrderType.StopLimit,
                TriggerPrice = initSide == OrderSide.Buy ? initPrice + increment : initPrice - increment,
                Price = initPrice,
                Quantity = settings.InitQuantity,
                BookSide = book,
                ClientOrderId = strategyId
            }
            .OrderInit();
        return true;
    }

    /// <summary>
    /// The sell price is the buy price plus twice the sell step. Example: buy 99, sell step 3,
    /// increment 0.5 gives a sell at 102. A null from either controller (zero quantity or out of
    /// range) is filtered out.
    /// </summary>
    private void InitMarketPrice(IBookTicker ticker)
    {
        if (settings.InitQuantity == decimal.Zero)
        {
            var list = ObjectPool.GetList<IExchangeOrder>();
            
            var price = ticker.GetOrderLimitPrice(OrderSide.Buy, settings.GridStepBuy);
            var buy = buyOrders.OrderCreate(price);
            list.Add(buy);

            price += settings.GridStepSell * instrumentKey.GetSecurity().Price.Increment * 2;
            var sell = sellOrders.OrderCreate(price);
            list.Add(sell);
            
            list.Where(x => x != null).ToArray().OrdersInit();
            ObjectPool.Return(list);
            
            return;
        }

        // A single opening order goes through the controller so its price is reserved, and
        // InitQuantity overrides the grid quantity.
        var side = settings.GetInitOrderSide();
        var limitPrice = ticker.GetOrderLimitPrice(side, 1);
        var quantity = settings.InitQuantity;
        (side == OrderSide.Buy ? buyOrders : sellOrders)
            .OrderCreate(limitPrice, quantity)
            .OrderInit();
    }

    /// <summary>
    /// Subscribed only when AlwaysInPosition is set; both controllers get the same amount.
    /// </summary>
    private void PositionChanged(IUserPosition position)
    {
        if (!running) return;
        buyOrders.Position = position.Amount;
        sellOrders.Position = position.Amount;
    }
}
