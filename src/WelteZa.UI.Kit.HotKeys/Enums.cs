/*
 * Lists the mouse buttons a combination may include and the actions a hot key can be bound to.
 */
namespace WelteZa.UI.Kit.HotKeys
{
    public enum MouseButton : byte
    {
        /// <summary>
        /// No marks a combination that has no mouse button, so it is keyboard only.
        /// </summary>
        No = 0,
        LMB = 1,
        RMB = 2
    }

    public enum HotKeyAction
    {
        None,
        LimitBuyOrder,
        LimitSellOrder,
        LimitBuyBestBid,
        LimitSellBestAsk,
        MarketBuyOrder,
        MarketSellOrder,
        StopMarketBuy,
        StopMarketSell,
        StopLimitBuy,
        StopLimitSell,
        CancelAllOrders,
        CancelSelectedOrder,
        CancelPositionOnMarket,
        SLorTPOrder,
        ReversePosition,
        ScrollToSpread,
        /// <summary>
        /// Declaration order matters: validation rejects the reserved digit keys only for actions
        /// declared before SelectMultiplicator1.
        /// </summary>
        SelectMultiplicator1,
        SelectMultiplicator2,
        SelectMultiplicator3,
        SelectMultiplicator4,
        SelectMultiplicator5,
        SelectLot1,
        SelectLot2,
        SelectLot3,
        SelectLot4,
        SelectLot5
    }
}
