/*
 * Edit buffer for one grid bot: each editable property mirrors a GridBotSettings field, and
 * CheckChanges compares all of them with the model to drive IsChanged. Reset copies the model into
 * the buffer, and ApplyChanges copies the buffer back. While an instrument is set, the view model
 * keeps one book-ticker subscription; its callback stores quotes, position and PNL in fields, and
 * the update timer later raises their change notifications. A bot made through the parameterless
 * Create also takes its starting price, quantities and grid step from the first nonzero bid.
 */
using WelteZa.UI.Kit;
using System.Windows.Input;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager.WPF;
using WelteZa.Common;

namespace WelteZa.Connectors.GridBot;

internal class GridBotSettingsViewModel : ExNotifyBase
{
    /// <summary>
    /// Calls whichever handler was set last: OnUpdateTimer normally, and OnUpdateTimerInit once
    /// after a new bot's defaults are filled in.
    /// </summary>
    private readonly ExUpdateTimer updateTimer = new(250);

    private GridBotSettings model = null!;

    /// <summary>
    /// True only for new bots, and only until the first quote with a nonzero bid fills in their
    /// defaults.
    /// </summary>
    private bool requireInit;

    private GridBotSettingsViewModel()
    {
        // Picking an instrument goes through the private setter, which resubscribes and renames
        // the bot.
        SelectInstrumentCommand = new InstrumentsWindowCommand((x, _) =>
        {
            InstrumentKey = x;
        });
        BotOpenCommand = new GridBotOpenCommand();
        updateTimer.SetOnTimer(OnUpdateTimer);
    }

    public ICommand SelectInstrumentCommand { get; }

    public ICommand BotOpenCommand { get; }

    public decimal BidPrice => bidPrice;

    public decimal AskPrice => askPrice;

    public decimal Position => position;

    public decimal PNL => pnl;

    internal static GridBotSettingsViewModel Create()
    {
        // The new model has an Id but no instrument yet, so the Reset inside Create makes no
        // subscription.
        var viewModel = Create(GridBotSettingsCollection.Create());
        viewModel.requireInit = true;
        return viewModel;
    }

    internal static GridBotSettingsViewModel Create(GridBotSettings model)
    {
        var viewModel = new GridBotSettingsViewModel
        {
            model = model,
        };
        viewModel.Reset();
        return viewModel;
    }

    #region INotifyPropertyChanged

    private IInstrumentKey instrumentKey = null!;
    public IInstrumentKey InstrumentKey
    {
        get => instrumentKey;
        // UpdateInstrumentKey runs as the callback and in turn sets Name, which triggers the
        // change check.
        private set => SetProperty(ref instrumentKey, value, UpdateInstrumentKey);
    }

    private bool isChanged;
    public bool IsChanged
    {
        get => isChanged;
        // With CheckChanges as its callback, the flag follows the field comparison; ApplyChanges
        // and Reset first make the fields match the model and then clear it.
        private set => SetProperty(ref isChanged, value, CheckChanges);
    }

    private int displayIndex;
    public int DisplayIndex
    {
        get => displayIndex;
        set => SetProperty(ref displayIndex, value, CheckChanges);
    }

    private string name = null!;
    public string Name
    {
        get => name;
        set => SetProperty(ref name, value, CheckChanges);
    }

    private bool initPriceIsMarket;
    public bool InitPriceIsMarket
    {
        get => initPriceIsMarket;
        set => SetProperty(ref initPriceIsMarket, value, CheckChanges);
    }

    private decimal initPrice;
    public decimal InitPrice
    {
        get => initPrice;
        set => SetProperty(ref initPrice, value, CheckChanges);
    }

    private decimal initQuantity;
    public decimal InitQuantity
    {
        get => initQuantity;
        set => SetProperty(ref initQuantity, value, CheckChanges);
    }

    private OrderSide initOrderSide;
    public OrderSide InitOrderSide
    {
        get => initOrderSide;
        set => SetProperty(ref initOrderSide, value, CheckChanges);
    }

    private decimal commission;
    public decimal Commission
    {
        get => commission;
        set => SetProperty(ref commission, value, CheckChanges);
    }

    private decimal gridQuantity;
    public decimal GridQuantity
    {
        get => gridQuantity;
        set => SetProperty(ref gridQuantity, value, CheckChanges);
    }

    private decimal gridStep;
    public decimal GridStep
    {
        get => gridStep;
        set => SetProperty(ref gridStep, value, CheckChanges);
    }

    private decimal highestStopPrice;
    public decimal HighestStopPrice
    {
        get => highestStopPrice;
        set => SetProperty(ref highestStopPrice, value, CheckChanges);
    }

    private decimal lowestStopPrice;
    public decimal LowestStopPrice
    {
        get => lowestStopPrice;
        set => SetProperty(ref lowestStopPrice, value, CheckChanges);
    }

    #endregion

    public override void Dispose()
    {
        // Ends the quote subscription before the timer that its callback drives.
        token?.Dispose();
        updateTimer.Dispose();
        base.Dispose();
    }

    /// <summary>
    /// The model is updated in place and returned for the caller to save; no file is written here.
    /// </summary>
    internal GridBotSettings ApplyChanges()
    {
        model.DisplayIndex = displayIndex;
        model.Name = name;
        model.InstrumentKey = instrumentKey;
        model.InitPriceIsMarket = initPriceIsMarket;
        model.InitPrice = initPrice;
        model.InitQuantity = initQuantity;
        model.InitOrderSide = initOrderSide;
        model.Commission = commission;
        model.GridQuantity = gridQuantity;
        model.GridStep = gridStep;
        model.HighestStopPrice = highestStopPrice;
        model.LowestStopPrice = lowestStopPrice;

        IsChanged = false;

        return model;
    }

    internal GridBotSettings Reset()
    {
        // Backing fields are assigned directly, skipping per-property notifications and change
        // checks; the single OnPropertyChanged(string.Empty) below tells bindings that every
        // property changed.
        displayIndex = model.DisplayIndex;
        name = model.Name;
        instrumentKey = model.InstrumentKey;
        initPriceIsMarket = model.InitPriceIsMarket;
        initPrice = model.InitPrice;
        initQuantity = model.InitQuantity;
        initOrderSide = model.InitOrderSide;
        commission = model.Commission;
        gridQuantity = model.GridQuantity;
        gridStep = model.GridStep;
        highestStopPrice = model.HighestStopPrice;
        lowestStopPrice = model.LowestStopPrice;

        // Resubscribes for the model's instrument; for a model without one, this only drops the
        // old subscription.
        UpdateInstrumentKey();
        // The subscription names the bot after its instrument; the saved name is put back.
        name = model.Name;

        IsChanged = false;

        OnPropertyChanged(string.Empty);

        return model;
    }

    private IDisposable? token;

    private void CheckChanges()
    {
        IsChanged = displayIndex != model.DisplayIndex || name != model.Name || instrumentKey != model.InstrumentKey
            || initPriceIsMarket != model.InitPriceIsMarket || initPrice != model.InitPrice || initQuantity != model.InitQuantity || initOrderSide != model.InitOrderSide
            || commission != model.Commission || gridQuantity != model.GridQuantity || gridStep != model.GridStep
            || highestStopPrice != model.HighestStopPrice || lowestStopPrice != model.LowestStopPrice;
    }

    private void UpdateInstrumentKey()
    {
        // Dropping the previous subscription first keeps at most one active.
        token?.Dispose();

        if (instrumentKey is not null)
        {
            // Example: platform P, exchange E and symbol S give the name "P E S".
            Name = $"{instrumentKey.MarketKey.Platform} {instrumentKey.MarketKey.Exchange} {instrumentKey.Symbol}";
            token = instrumentKey.GetBookTicker().Changed(BookTickerChanged, true);
        }
    }

    private decimal bidPrice;
    private decimal askPrice;
    private decimal position;
    private decimal pnl;

    private void BookTickerChanged(IBookTicker ticker)
    {
        bidPrice = ticker.BestBidPrice;
        askPrice = ticker.BestAskPrice;

        // A zero bid counts as no quote yet, so initialization waits for a real bid.
        if (requireInit && bidPrice != 0)
        {
            requireInit = false;

            var security = instrumentKey.GetSecurity();
            var priceRange = security.Price;
            // The starting price is rounded to this coarser step, while the grid step is 100 price
            // increments; for example, an increment of 0.01 gives a grid step of 1.00.
            var step = priceRange.Multiply(10).Increment;

            initPrice = bidPrice.RoundToStep(step);
            // The minimum lot is taken at the rounded price, and the same lot becomes the grid
            // quantity.
            initQuantity = security.GetMinLot(initPrice);
            gridQuantity = initQuantity;
            gridStep = security.Price.Increment * 100;

            // The defaults were written to fields without notifications, so the next timer call
            // refreshes every binding once and then switches back to the quote-only handler.
            updateTimer.SetOnTimer(OnUpdateTimerInit);
        }

        // Position and PNL are refreshed on every quote, not only during initialization.
        var userPosition = instrumentKey.GetUserPosition();
        userPosition.CalculatePnl();

        position = userPosition.Amount;
        pnl = userPosition.Pnl;

        // Notifications are left to the timer handler instead of being raised here.
        updateTimer.SetUpdated();
    }

    private void OnUpdateTimer()
    {
        OnPropertyChanged(nameof(BidPrice));
        OnPropertyChanged(nameof(AskPrice));
        OnPropertyChanged(nameof(Position));
        OnPropertyChanged(nameof(PNL));
    }

    private void OnUpdateTimerInit()
    {
        OnPropertyChanged(string.Empty);
        updateTimer.SetOnTimer(OnUpdateTimer);
    }
}
