/*
 * Shows one of four DOM-module views in a panel, with the view chosen by a panel-type string.
 * PanelTypeByModel maps a view model back to the same strings. Creation goes through
 * InitializeViewModel, which builds the matching view, sets its instrument key and passes it to
 * SetViewModel, because the inherited SetInstrumentKey path throws. SetViewModel registers the
 * view for disposal, applies the font size and any stored settings, and hands the module's
 * settings to the control box. Track range, grid size, trading quantity, multiplicator and limit
 * offset are all forwarded to the current module, so a view must be set before any of them is
 * used.
 */
using WelteZa.Common;
using WelteZa.Common.Settings;
using WelteZa.Components.DomModules;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager.WPF;
using WelteZa.UI.Kit;

namespace WelteZa.TradingTab;

internal class DomModulesPanelViewModel : PanelViewModel, IHasTrackRange, IHasMultiplicator, IHasGridSize,IHasTradingQuantity
{
    public const string PanelTypeAIx = "DomModuleAIx";
    public const string PanelTypeAx = "DomModulesAx";
    public const string PanelTypeIx = "DomModulesIx";
    public const string PanelTypeTx = "DomModulesTx";

    private DomModuleViewModel domModuleViewModel;
    private DomModulesControlBoxViewModel domModulesControlBox;

    public DomModulesPanelViewModel()
    {
        domModulesControlBox = new();
        ControlBoxViewModel = domModulesControlBox;
        AttachDispose(domModulesControlBox);
    }

    public DomModuleViewModel DomModule { get { return domModuleViewModel; } }

    public ITrackRange TrackRange
    {
        get { return domModuleViewModel.TrackRange; }
        set { domModuleViewModel.TrackRange = value; }
    }

    public int GridSize
    {
        get { return domModuleViewModel.GridSize; }
        set { domModuleViewModel.GridSize = value; }
    }

    public decimal TradingQuantity
    {
        get { return domModuleViewModel.TradingQuantity; }
        set { domModuleViewModel.TradingQuantity = value; }
    }

    public void SetMultiplicator(int multiplicator)
    {
        domModuleViewModel.Multiplicator = multiplicator;
    }

    /// <summary>
    /// Reverse of the switch in InitializeViewModel: for example, a DomModuleIxViewModel gives
    /// "DomModulesIx". The type tests run top to bottom, and any type not listed throws
    /// NotSupportedException.
    /// </summary>
    internal static string PanelTypeByModel(DomModuleViewModel viewModel)
    {
        return
            viewModel is DomModuleAIxViewModel ? PanelTypeAIx :
            viewModel is DomModuleAxViewModel ? PanelTypeAx :
            viewModel is DomModuleIxViewModel ? PanelTypeIx :
            viewModel is DomModuleTxViewModel ? PanelTypeTx :
            throw new NotSupportedException($"Not supported type of dom module view model {viewModel.GetType()}");
    }

    internal override void SetInstrumentKey(IInstrumentKey instrumentKey)
    {
        // An instrument key alone does not say which of the four module kinds to build. Callers
        // use InitializeViewModel, which also takes the panel type.
        throw new NotSupportedException("Can't create Module though this method");
    }

    internal void InitializeViewModel(string panelType, IInstrumentKey instrumentKey)
    {
        // An unknown panel type throws ArgumentOutOfRangeException before any view is created, so
        // the current module stays as it was.
        DomModuleViewModel domModuleVM = panelType switch
        {
            PanelTypeAIx => new DomModuleAIxViewModel(),
            PanelTypeAx => new DomModuleAxViewModel(),
            PanelTypeIx => new DomModuleIxViewModel(),
            PanelTypeTx => new DomModuleTxViewModel(),
            _ => throw new ArgumentOutOfRangeException(nameof(panelType)),
        };

        domModuleVM.SetInstrumentKey(instrumentKey);
        SetViewModel(domModuleVM);
    }

    internal override void SetViewModel(InstrumentViewModel viewModel)
    {
        AttachDispose(domModuleViewModel = (DomModuleViewModel)viewModel);
        domModuleViewModel.FontSize = GeneralSettings.FontSize;
        OnPropertyChanged(nameof(DomModule));

        if (Settings is not null)
            domModuleViewModel.SetSettings(Settings);

        // Gives the control box the module's settings view model, so the box shows and edits the
        // settings of the module just set.
        domModulesControlBox.Settings = domModuleViewModel.Settings;
        domModulesControlBox.SetInstrumentKey(viewModel.InstrumentKey);
        AttachDispose(GeneralSettings.AddChangedHandler(GeneralSettingsChanged));
    }

    internal void SetLimitOffset(int offset) => domModuleViewModel.TradingLimitOffset = offset;

    protected override void SetSettingsInternal(CommonSettings settings)
    {
        ArgumentNullException.ThrowIfNull(settings);

        // Makes sure the section has DomModuleSettings. A newly created entry is saved before the
        // module is given the settings, so it is kept even if nothing edits it.
        var moduleSettings = settings.GetOrCreate<DomModuleSettings>();
        if (moduleSettings.IsNew)
            moduleSettings.Save();

        domModuleViewModel.SetSettings(settings);
    }

    protected void GeneralSettingsChanged(CommonSettings settings)
    {
        domModuleViewModel.FontSize = GeneralSettings.FontSize;
    }
}
