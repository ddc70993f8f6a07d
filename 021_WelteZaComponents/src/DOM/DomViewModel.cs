using WelteZa.Common;
using WelteZa.Common.Settings;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager.WPF;
using WelteZa.Core;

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
    /// Compact shows only the levels with volume.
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

    public ITrackRange GetTrackRange() => trackRange;

    public void SetSettings(CommonSettings section) => Settings.SetSettings(section.GetOrCreate<DomSettings>());

    protected override IDisposable Subscribe() => Consumer.SubscribeOrderBook(book => Dispatch(() => Update(book)));

    private void Update(IOrderBook book)
    {
        orderBook = book;
        var aggregated = book.Aggregate(multiplicator);
        var mid = aggregated.MidPrice;

        trackRange.SetRange(aggregated.PriceRange);
        if (useAutoCenter || !trackRange.IsCalculated || mid > trackRange.TopValue || mid < trackRange.BottomValue)
            trackRange.SetValue(mid);

        Levels = trackRange.Select(price => new DomLevel(
            price,
            aggregated.Asks.TryGetValue(price, out var ask) ? ask.Volume : 0,
            aggregated.Bids.TryGetValue(price, out var bid) ? bid.Volume : 0))
            .Where(x => mode == DomMode.Full || x.AskVolume + x.BidVolume > 0)
            .ToList();
    }
}
