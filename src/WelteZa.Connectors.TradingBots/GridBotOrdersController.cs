/*
 * Tracks one side's grid orders and the prices they occupy, so that each fill yields new limit
 * orders further along the grid while the count of live orders stays capped. The service creates
 * one instance per side and passes every strategy order event to both, and each instance ignores
 * events for the other side except fills. The prices list is shared by event handling and
 * OrderCreate and acts as a duplicate guard, so a price carries one order at a time. SetSettings
 * has to run before OrderCreate or OrderFilled, because step, quantity and price limits come from
 * it.
 */
using WelteZa.Common;
using WelteZa.Connectors.Common;

namespace WelteZa.Connectors.TradingBots;

internal class GridBotOrdersController
{
    private readonly OrderSide orderSide;
    private IInstrumentKey instrumentKey;
    private string strategyId;
    
    private decimal gridStep;
    private decimal gridQuantity;
    private decimal highestStopPrice;
    private decimal lowestStopPrice;
    
    /// <summary>
    /// Orders seen going active; CheckClose drops canceled or fully filled ones and closes the
    /// farthest when there are too many.
    /// </summary>
    private readonly List<IUserOrder> orders = [];
    /// <summary>
    /// Prices are reserved here at creation, before the exchange confirms the order, so repeated
    /// fills do not place two orders at one price.
    /// </summary>
    private readonly List<decimal> prices = [];
    private decimal position;

    private int maxOrdersCount;
    /// <summary>
    /// Extra orders allowed above maxOrdersCount before CheckClose closes one.
    /// </summary>
    private int maxOrdersFloatCount;
    
    /// <summary>
    /// Caps the follow-up orders produced by one fill, whatever maxOrdersCount is.
    /// </summary>
    private static readonly decimal MaxOrdersPerInit = 2M;
    
    private static readonly decimal SafeSingleStep = 1000M;

    public GridBotOrdersController(OrderSide side)
    {
        orderSide = side;
    }

    internal decimal Position
    {
        get => position;
        set => position = value;
    }

    internal void SetSettings(GridBotSettings settings)
    {
        strategyId = settings.StrategyId;
        instrumentKey = settings.InstrumentKey;

        if (settings.GridStepBuy == settings.GridStepSell)
        {
            // Example: a step of 300 ticks gives ceil(1000/300) = 4 orders; a step of 50 gives 20,
            // which the next line caps at 10.
            var maxOrders = (int)Math.Ceiling(SafeSingleStep / settings.GridStepBuy); // safe limit
            maxOrders = Math.Min(maxOrders, 10); // отключаем лишнее
            maxOrdersCount = maxOrders;
            maxOrdersFloatCount = 1;
        }
        else
        {
            maxOrdersCount = 1;
            maxOrdersFloatCount = 0;
        }
        
        gridStep = settings.StepToIncrement(orderSide);
        gridQuantity = settings.GetOrderQuantity(orderSide);
        // A zero limit is mapped to the decimal extreme, so the range check in OrderCreate leaves
        // that end open.
        highestStopPrice = settings.HighestStopPrice == decimal.Zero ? decimal.MaxValue : settings.HighestStopPrice;
        lowestStopPrice = settings.LowestStopPrice == decimal.Zero ? decimal.MinValue : settings.LowestStopPrice;
    }

    internal void Clear()
    {
        prices.Clear();
        orders.Clear();
    }

    internal void OrderActive(IUserOrder order)
    {
        if (order.Side != orderSide) return;
        // The price may already be reserved by OrderCreate; Contains keeps it from being listed
        // twice.
        if (!prices.Contains(order.Price)) prices.Add(order.Price);
        if (!orders.Contains(order)) 
        {
            orders.Add(order);
            // The limit is checked only when a new order joins the list.
            CheckClose();
        }
    }

    internal void OrderCanceled(IUserOrder order)
    {
        if (order.Side != orderSide) return;
        // Frees the price for reuse; the order itself stays in the list until CheckClose sees it
        // canceled.
        prices.Remove(order.Price);
        CheckClose();
    }

    /// <summary>
    /// Both controllers receive every fill and each proposes orders from the filled price in its
    /// own direction. Example: a buy fill at 100 with a buy step of -1 gives buy orders at 99 and
    /// 98, while the sell controller with +1 proposes 101 and 102. The array has maxOrdersCount
    /// slots and may contain nulls, which the caller filters out.
    /// </summary>
    internal IExchangeOrder?[] OrderFilled(IUserOrder order)
    {
        if (order.Side == orderSide)
        {
            prices.Remove(order.Price);
            orders.Remove(order);
        }

        var last = order.Price;
        var result = new IExchangeOrder?[maxOrdersCount];
        // c counts slots and i counts orders created. A skipped price leaves a null slot but still
        // moves last, so with 99 taken the buy side places 98 and 97.
        for (int i = 0, c = 0; c < maxOrdersCount && i < MaxOrdersPerInit; c++)
        {
            last += gridStep;
            var newOrder = OrderCreate(last);
            if (newOrder is null) continue;
            result[c] = newOrder;
            i++;
        }

        return result;
    }

    /// <summary>
    /// A zero quantity means the side's grid quantity, and if that is also zero the side places
    /// nothing. The price is reserved before the order object is built; the caller submits it
    /// through OrderInit or OrdersInit.
    /// </summary>
    internal IExchangeOrder? OrderCreate(decimal price, decimal quantity = decimal.Zero)
    {
        if (quantity == decimal.Zero)
        {
            quantity = gridQuantity;
            if (quantity == decimal.Zero) return null;
        }

        if (!price.InRange(lowestStopPrice, highestStopPrice)) return null;
        if (prices.Contains(price)) return null;
        prices.Add(price);
        return instrumentKey.OrderCreateLimit(orderSide, price, quantity, strategyId);
    }

    /// <summary>
    /// Drops all tracking so that state is rebuilt from later active events.
    /// </summary>
    internal void Reconnecting()
    {
        prices.Clear();
        orders.Clear();
    }

    private void CheckClose()
    {
        var count = 0;
        IUserOrder? mostFarOrder = null;
        for (var i = 0; i < orders.Count; i++)
        {
            var order = orders[i];
            if (order.IsOrderCanceled() || order.IsOrderFullFilled())
            {
                // Decrementing i keeps the loop on the element that moved into the removed slot.
                orders.RemoveAt(i--);
                continue;
            }

            // Orders already closing are neither counted nor picked for closing.
            if (order.Status == OrderStatus.OnClosing) continue;
            count++;

            if (mostFarOrder is null)
            {
                mostFarOrder = order;
                continue;
            }

            // Farthest means the lowest price for buy and the highest for sell.
            if (orderSide == OrderSide.Buy)
                mostFarOrder = mostFarOrder.Price < order.Price ? mostFarOrder : order;
            else
                mostFarOrder = mostFarOrder.Price > order.Price ? mostFarOrder : order;
        }

        // At most one order is closed per call. Example: with 4 plus 1 allowed, five counted
        // orders pass and six close the farthest.
        if (count <= maxOrdersCount + maxOrdersFloatCount || mostFarOrder is null) return;
        orders.Remove(mostFarOrder);
        mostFarOrder.OrderClose();
    }
}
