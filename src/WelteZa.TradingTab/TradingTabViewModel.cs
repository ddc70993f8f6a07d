using System.Collections.Specialized;
using System.Windows.Input;
using WelteZa.Components.PnlWidget;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager.WPF;
using WelteZa.Core;
using WelteZa.UI.Kit;

namespace WelteZa.TradingTab;

/// <summary>
/// A tab of one instrument: its panels, kept in step by the panels' updater, and the PnL widget
/// whose chosen lot the panels trade with. The tab's state holds one section a panel.
/// </summary>
public class TradingTabViewModel : DockingDocument
{
    private readonly PanelViewModelsCollection panels;
    private TradingTabState tabState = new();
    private IInstrumentKey? instrumentKey;
    private PnlMode pnlMode;

    public TradingTabViewModel()
    {
        AttachDispose(panels = new PanelViewModelsCollection());
        panels.CollectionChanged += PanelsChanged;

        AttachDispose(PnlWidget = new PnlWigdetViewModel());
        PnlWidget.LotWidget.SubscribeSelectedLot(panels.Updater.LotHandler);
        StateViewModel = PnlWidget.StateViewModel;
        PnlModeCommand = new DelegateCommand(SwitchPnlMode);
    }

    public IInstrumentKey? InstrumentKey => instrumentKey;

    public string? Symbol => instrumentKey?.Symbol;

    public IReadOnlyCollection<PanelViewModel> Panels => panels;

    public PnlWigdetViewModel PnlWidget { get; }

    /// <summary>
    /// Which percentage the PnL widget shows; PnlModeCommand switches between Net and ROE.
    /// </summary>
    public PnlMode PnlMode
    {
        get => pnlMode;
        private set => SetProperty(ref pnlMode, value);
    }

    public ICommand PnlModeCommand { get; }

    public void SetInstrumentKey(IInstrumentKey instrumentKey)
    {
        ArgumentNullException.ThrowIfNull(instrumentKey);

        this.instrumentKey = instrumentKey;
        PnlWidget.SetInstrumentKey(instrumentKey);
        OnPropertyChanged(nameof(InstrumentKey), nameof(Symbol));
    }

    /// <summary>
    /// Restores the tab and its panels from a saved state.
    /// </summary>
    public override void SetSettings(TabState state) => SetSettings(state.Convert<TradingTabState>(), false);

    public override TabState GetSettings() => tabState;

    /// <summary>
    /// Takes the state the tab saves into; a saved state also brings back its instrument and
    /// panels, while a new one has none yet.
    /// </summary>
    internal void SetSettings(TradingTabState state, bool isNew)
    {
        tabState = state;
        if (isNew || state.InstrumentKey is not { } key)
            return;

        SetInstrumentKey(key);
        foreach (var panelState in state.GetSections<TradingTabPanelState>())
            panels.AddExistingPanel(key, panelState);

        panels.InitializePanels();
        panels.CheckFakePanel(tabState);
    }

    /// <summary>
    /// Adds a panel for each view model and brings it in step with the others.
    /// </summary>
    public void AddNewPanels(params InstrumentViewModel[] models)
    {
        if (panels.AddNewPanels(tabState, models))
        {
            panels.InitializePanels();
            panels.CheckFakePanel(tabState);
        }
    }

    private void SwitchPnlMode()
    {
        PnlMode = PnlMode == PnlMode.Net ? PnlMode.ROE : PnlMode.Net;
        PnlWidget.SetPnlMode(PnlMode);
    }

    private void PanelsChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        foreach (var panel in e.NewItems?.OfType<PanelViewModel>() ?? [])
        {
            panel.Closed += PanelClosed;
            if (panel is DomPanelViewModel dom)
                dom.Dom.SelectLot = PnlWidget.LotWidget.SetByIndex;
        }
    }

    private void PanelClosed(object? sender, EventArgs e)
    {
        panels.Remove((PanelViewModel)sender!);
        panels.CheckFakePanel(tabState);
    }
}
