using WelteZa.Common;
using WelteZa.Common.Settings;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager.WPF;
using WelteZa.Core;
using WelteZa.UI.Kit;
using WelteZa.UI.Kit.HotKeys;

namespace WelteZa.Components.DOM;

/// <summary>
/// The order book ladder of one instrument: the book grouped by the multiplicator, shown over the
/// track range that the other panels of the tab follow.
/// </summary>
public class DomViewModel : InstrumentViewModel, IHasSettings
{
    private const int LevelsCount = 40;

    private readonly TrackRange trackRange = new(LevelsCount);
    private IReadOnlyList<DomLevel> levels = Array.Empty<DomLevel>();
    private IOrderBook? orderBook;
    private IOrderBook? aggregated;
    private bool isScrolled;
    private int multiplicator = 1;
    private decimal tradingQuantity;
    private double fontSize = 12;
    private bool useAutoCenter = true;
    private DomMode mode;
    private int mouseWheelCount = 1;

    public DomViewModel()
    {
        AttachDispose(Settings = new DomSettingsViewModel());
    }

    public DomSettingsViewModel Settings { get; }

    public IReadOnlyList<DomLevel> Levels
    {
        get => levels;
        private set => SetProperty(ref levels, value);
    }

    /// <summary>
    /// Price steps per level; a change regroups the last book at once.
    /// </summary>
    public int Multiplicator
    {
        get => multiplicator;
        set
        {
            if (SetProperty(ref multiplicator, Math.Max(1, value)) && orderBook != null)
                Update(orderBook);
        }
    }

    public decimal TradingQuantity
    {
        get => tradingQuantity;
        set => SetProperty(ref tradingQuantity, value);
    }

    public double FontSize
    {
        get => fontSize;
        set => SetProperty(ref fontSize, value);
    }

    /// <summary>
    /// When set, the ladder centres on the mid price of each book; otherwise only when the mid
    /// price leaves it.
    /// </summary>
    public bool UseAutoCenter
    {
        get => useAutoCenter;
        set => SetProperty(ref useAutoCenter, value);
    }

    /// <summary>
    /// Compact shows only the levels with volume in the book or in the user's orders.
    /// </summary>
    public DomMode Mode
    {
        get => mode;
        set
        {
            if (SetProperty(ref mode, value) && orderBook != null)
                Update(orderBook);
        }
    }

    /// <summary>
    /// Levels scrolled by one notch of the mouse wheel.
    /// </summary>
    public int MouseWheelCount
    {
        get => mouseWheelCount;
        set => SetProperty(ref mouseWheelCount, value);
    }

    /// <summary>
    /// Picks the lot row of the given index; the tab sets it.
    /// </summary>
    public Action<int>? SelectLot { get; set; }

    /// <summary>
    /// Picks the entry of the given index in the panel's multiplicator list; the panel sets it.
    /// </summary>
    public Action<int>? SelectMultiplicator { get; set; }

    public ITrackRange GetTrackRange() => trackRange;

    public void SetSettings(CommonSettings section) => Settings.SetSettings(section.GetOrCreate<DomSettings>());

    /// <summary>
    /// Carries out the action bound to a key or mouse press; price is the row's under the pointer.
    /// </summary>
    public bool Track(TrackMouseKeyboardArgs args, decimal? price)
    {
        var hotKeys = HotKeysService.Instance;
        return Track(args.ToHotKeyActionType(), price, hotKeys.IsLimitShared, hotKeys.IsMarketBuyAsk);
    }

    /// <summary>
    /// Carries out a pressed action. Where buy and sell share a binding the row's side tells them
    /// apart: a shared limit press sells above the mid price and buys below it, a market press
    /// follows the market side of the hot keys.
    /// </summary>
    public bool Track(HotKeyAction action, decimal? price, bool isLimitShared, bool? isMarketBuyAsk)
    {
        if (price is { } rowPrice)
        {
            var isAsk = IsAsk(rowPrice);
            if (isLimitShared && action is HotKeyAction.LimitBuyOrder or HotKeyAction.LimitSellOrder)
                action = isAsk ? HotKeyAction.LimitSellOrder : HotKeyAction.LimitBuyOrder;
            else if (action is HotKeyAction.MarketBuyOrder or HotKeyAction.MarketSellOrder && isMarketBuyAsk is { } isBuyAsk)
                action = isAsk == isBuyAsk ? HotKeyAction.MarketBuyOrder : HotKeyAction.MarketSellOrder;
        }

        Execute(action, price ?? 0);
        return action != HotKeyAction.None;
    }

    /// <summary>
    /// Carries out a hot key action for the instrument with the trading quantity; price is the
    /// row's price where the action needs one. The exchange's refusals reach the user as messages.
    /// </summary>
    public void Execute(HotKeyAction action, decimal price)
    {
        var key = InstrumentKey;
        var side = action is HotKeyAction.LimitBuyOrder or HotKeyAction.LimitBuyBestBid or HotKeyAction.MarketBuyOrder
            or HotKeyAction.StopMarketBuy or HotKeyAction.StopLimitBuy ? OrderSide.Buy : OrderSide.Sell;
        switch (action)
        {
            case HotKeyAction.LimitBuyOrder or HotKeyAction.LimitSellOrder:
                key.OrderCreateLimit(side, price, tradingQuantity, null).OrderInit();
                break;
            case HotKeyAction.LimitBuyBestBid:
                key.OrderCreateLimit(side, key.GetBookTicker().BestBidPrice, tradingQuantity, null).OrderInit();
                break;
            case HotKeyAction.LimitSellBestAsk:
                key.OrderCreateLimit(side, key.GetBookTicker().BestAskPrice, tradingQuantity, null).OrderInit();
                break;
            case HotKeyAction.MarketBuyOrder or HotKeyAction.MarketSellOrder:
                PlaceOrder(side, OrderType.Market, 0, 0, tradingQuantity);
                break;
            case HotKeyAction.StopMarketBuy or HotKeyAction.StopMarketSell:
                PlaceOrder(side, OrderType.StopMarket, 0, price, tradingQuantity);
                break;
            case HotKeyAction.StopLimitBuy or HotKeyAction.StopLimitSell:
                var offset = Settings.StopLimitOffset * key.GetSecurity().Price.Increment;
                PlaceOrder(side, OrderType.StopLimit, side == OrderSide.Buy ? price + offset : price - offset, price, tradingQuantity);
                break;
            case HotKeyAction.CancelAllOrders:
                ActiveOrders().OrdersClose();
                break;
            case HotKeyAction.CancelSelectedOrder:
                ActiveOrders().Where(x => RowPrice(x) == price).OrdersClose();
                break;
            case HotKeyAction.CancelPositionOnMarket:
                key.GetUserPosition().ClosePosition();
                break;
            case HotKeyAction.SLorTPOrder or HotKeyAction.ReversePosition:
                var amount = key.GetUserPosition().Amount;
                var closing = amount > 0 ? OrderSide.Sell : OrderSide.Buy;
                if (action == HotKeyAction.ReversePosition)
                    PlaceOrder(closing, OrderType.Market, 0, 0, 2 * Math.Abs(amount));
                else
                    PlaceOrder(closing, (closing == OrderSide.Sell) != IsAsk(price) ? OrderType.StopLoss : OrderType.TakeProfit, 0, price, Math.Abs(amount));
                break;
            case HotKeyAction.ScrollToSpread:
                isScrolled = false;
                if (aggregated != null)
                    trackRange.SetValue(aggregated.MidPrice);
                ShowLevels();
                break;
            case >= HotKeyAction.SelectMultiplicator1 and <= HotKeyAction.SelectMultiplicator5:
                SelectMultiplicator?.Invoke(action - HotKeyAction.SelectMultiplicator1);
                break;
            case >= HotKeyAction.SelectLot1 and <= HotKeyAction.SelectLot5:
                SelectLot?.Invoke(action - HotKeyAction.SelectLot1);
                break;
        }
    }

    /// <summary>
    /// Scrolls the ladder by the wheel step for each notch, up for a positive count.
    /// </summary>
    public void Scroll(int notches)
    {
        isScrolled = true;
        trackRange.SetValue(trackRange.MidValue + notches * mouseWheelCount * trackRange.Step);
        ShowLevels();
    }

    protected override IDisposable Subscribe() => new DisposableToken()
        .Attach(Consumer.SubscribeOrderBook(book => Dispatch(() => Update(book))))
        .Attach(InstrumentKey.GetConnector()?.GetUserOrders(InstrumentKey).Changed(_ => Dispatch(ShowLevels)));

    private void PlaceOrder(OrderSide side, OrderType type, decimal price, decimal triggerPrice, decimal quantity)
        => new ExchangeOrder(InstrumentKey, side) { Type = type, Price = price, TriggerPrice = triggerPrice, Quantity = quantity }.OrderInit();

    private bool IsAsk(decimal price) => price > (orderBook?.MidPrice ?? 0);

    private IEnumerable<IUserOrder> ActiveOrders() => InstrumentKey.GetUserOrders().Orders.Where(x => x.IsOrderActive());

    /// <summary>
    /// The row that shows an order: its trigger price while it has one, else its price, rounded
    /// into a level as the book groups it (up above the mid price, down below it).
    /// </summary>
    private decimal RowPrice(IUserOrder order)
    {
        var price = order.TriggerPrice != 0 ? order.TriggerPrice : order.Price;
        var step = trackRange.Step;
        return step == 0 ? price : (IsAsk(price) ? Math.Ceiling(price / step) : Math.Floor(price / step)) * step;
    }

    /// <summary>
    /// With auto-center off the ladder follows the mid price only when it leaves the ladder, and
    /// not at all once scrolled, until ScrollToSpread.
    /// </summary>
    private void Update(IOrderBook book)
    {
        orderBook = book;
        aggregated = book.Aggregate(multiplicator);
        var mid = aggregated.MidPrice;

        trackRange.SetRange(aggregated.PriceRange);
        if (useAutoCenter || !trackRange.IsCalculated || !isScrolled && (mid > trackRange.TopValue || mid < trackRange.BottomValue))
            trackRange.SetValue(mid);

        ShowLevels();
    }

    private void ShowLevels()
    {
        if (aggregated is not { } book)
            return;

        var orders = ActiveOrders().GroupBy(RowPrice).ToDictionary(x => x.Key, x => x.Sum(o => o.Quantity - o.ExecutedQuantity));
        Levels = trackRange.Select(price => new DomLevel(
            price,
            book.Asks.TryGetValue(price, out var ask) ? ask.Volume : 0,
            book.Bids.TryGetValue(price, out var bid) ? bid.Volume : 0,
            orders.GetValueOrDefault(price)))
            .Where(x => mode == DomMode.Full || x.AskVolume + x.BidVolume + x.OrdersVolume > 0)
            .ToList();
    }
}
