/*
 * Wraps a trade tape view for one instrument and forwards the shared track range, grid size and
 * multiplicator to it. SetInstrumentKey builds a new view and hands it to SetViewModel, which ties
 * the view's disposal to the panel, applies general settings and subscribes to later general
 * changes. Saved panel settings reach the view there if they already exist, otherwise through
 * SetSettingsInternal.
 */
using WelteZa.Common;
using WelteZa.Components.Trades;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager.WPF;
using WelteZa.UI.Kit;

namespace WelteZa.TradingTab;

/// <summary>
/// Trade tape panel; it follows track range, multiplicator and grid size but not order size.
/// </summary>
internal class TradesPanelViewModel : PanelViewModel, IHasTrackRange, IHasMultiplicator, IHasGridSize
{
    public const string PanelType = "Trades";

    private readonly TradesControlBoxViewModel tradesControlBox;
    /// <summary>
    /// Null until SetInstrumentKey or SetViewModel runs; every forwarding member dereferences it,
    /// so they throw before then.
    /// </summary>
    private TradesViewModel tradesViewModel;
    private IDisposable? generalSettingsHandler;

    public TradesPanelViewModel()
    {
        tradesControlBox = new();
        ControlBoxViewModel = tradesControlBox;

        AttachDispose(tradesControlBox);
    }

    public TradesViewModel Trades => tradesViewModel;

    public ITrackRange TrackRange
    {
        get { return tradesViewModel.TrackRange; }
        set { tradesViewModel.TrackRange = value; }
    }

    public int GridSize
    {
        get { return tradesViewModel.GridSize; }
        set { tradesViewModel.GridSize = value; }
    }

    public void SetMultiplicator(int multiplicator)
    {
        tradesViewModel.Multiplicator = multiplicator;
    }

    internal override void SetInstrumentKey(IInstrumentKey instrumentKey)
    {
        ArgumentNullException.ThrowIfNull(instrumentKey);

        // A new tape view is created each time; disposal is attached in SetViewModel.
        tradesViewModel = new();
        tradesViewModel.SetInstrumentKey(instrumentKey);
        tradesControlBox.SetInstrumentKey(instrumentKey);

        SetViewModel(tradesViewModel);
    }

    internal override void SetViewModel(InstrumentViewModel viewModel)
    {
        // The cast throws for any view model that is not a TradesViewModel; general settings are
        // applied at once instead of waiting for the first change event.
        AttachDispose(tradesViewModel = (TradesViewModel)viewModel);
        GeneralSettingsChanged(GeneralSettings);
        OnPropertyChanged(nameof(Trades));

        // Repeated here so a view model passed in directly, without SetInstrumentKey, still keys
        // the control box.
        tradesControlBox.SetInstrumentKey(viewModel.InstrumentKey);

        if (Settings is not null)
            tradesViewModel.SetSettings(Settings);

        // Disposing the previous handler first keeps one subscription per panel across repeated
        // calls.
        generalSettingsHandler?.Dispose();
        AttachDispose(generalSettingsHandler = GeneralSettings.AddChangedHandler(GeneralSettingsChanged));
    }


    protected override void SetSettingsInternal(WelteZa.Common.Settings.CommonSettings settings)
    {
        ArgumentNullException.ThrowIfNull(settings);

        // Both receive the argument here, while SetViewModel passes the Settings property.
        tradesViewModel.SetSettings(settings);
        tradesControlBox.SetSettings(settings);
    }

    /// <summary>
    /// Called on every general settings change; it sets the midline and font size from
    /// GeneralSettings, not from the argument.
    /// </summary>
    protected void GeneralSettingsChanged(WelteZa.Common.Settings.CommonSettings settings)
    {
        tradesViewModel.ShowMidline = GeneralSettings.IsShowMidPoint;
        tradesViewModel.FontSize = GeneralSettings.FontSize;
    }
}
