/*
 * Shows a cluster view in a trading panel. A control box chooses the basis, and the panel passes
 * that choice on to the cluster view. It also exposes the view's track range and grid size so
 * panel-wide updates can reach it. SetInstrumentKey builds a new ClusterSuiteViewModel and hands
 * it to SetViewModel. SetViewModel registers the view for disposal, applies the general font size,
 * pushes any stored settings and subscribes to general-settings changes. The basis handler and the
 * font-size handler both write into whichever cluster view is current, so a view must be set
 * before either one fires.
 */
using WelteZa.Common;
using WelteZa.Components.Basis;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager.WPF;
using WelteZa.Processing.Clusters.WPF;

namespace WelteZa.TradingTab;

internal class ClustersPanelViewModel : PanelViewModel, IHasTrackRange, IHasGridSize
{
    public const string PanelType = "Clusters";

    private readonly ClustersControlBoxViewModel controlBoxViewModel;
    /// <summary>
    /// Null until SetInstrumentKey or SetViewModel runs. The accessors and handlers below read it
    /// without a null check.
    /// </summary>
    private ClusterSuiteViewModel clusterViewModel;
    private IDisposable? generalSettingsHandler;

    public ClustersPanelViewModel()
    {
        controlBoxViewModel = new ClustersControlBoxViewModel();
        ControlBoxViewModel = controlBoxViewModel;
        AttachDispose(controlBoxViewModel);

        // Basis choices made in the control box reach BasisChangedHandler, which forwards the
        // basis type and value to the current cluster view.
        controlBoxViewModel.ClusterBasis.OnChanged(BasisChangedHandler);
    }

    public ClusterSuiteViewModel ClusterSuite { get { return clusterViewModel; } }

    public ITrackRange TrackRange
    {
        get { return clusterViewModel.TrackRange; }
        set { clusterViewModel.TrackRange = value; }
    }

    public int GridSize
    {
        get { return clusterViewModel.GridSize; }
        set  {clusterViewModel.GridSize = value; }
    }

    internal override void SetInstrumentKey(IInstrumentKey instrumentKey)
    {
        ArgumentNullException.ThrowIfNull(instrumentKey);

        clusterViewModel = new();
        clusterViewModel.SetInstrumentKey(instrumentKey);
        controlBoxViewModel.SetInstrumentKey(instrumentKey);
        SetViewModel(clusterViewModel);
    }

    internal override void SetViewModel(InstrumentViewModel viewModel)
    {
        // The cast throws InvalidCastException for any InstrumentViewModel that is not a
        // ClusterSuiteViewModel. AttachDispose ties the view's lifetime to the panel.
        AttachDispose(clusterViewModel = (ClusterSuiteViewModel)viewModel);
        clusterViewModel.FontSize = GeneralSettings.FontSize;
        // Raised so that bindings on ClusterSuite switch to the new instance.
        OnPropertyChanged(nameof(ClusterSuite));

        controlBoxViewModel.SetInstrumentKey(viewModel.InstrumentKey);

        // Settings can still be null when the view arrives before any settings.
        // SetSettingsInternal applies them once they do arrive.
        if (Settings is not null)
            clusterViewModel.SetSettings(Settings);

        // A later call replaces the general-settings handler rather than adding one more.
        generalSettingsHandler?.Dispose();
        AttachDispose(generalSettingsHandler = GeneralSettings.AddChangedHandler(GeneralSettingsChanged));
    }

    protected override void SetSettingsInternal(WelteZa.Common.Settings.CommonSettings settings)
    {
        ArgumentNullException.ThrowIfNull(settings);

        clusterViewModel.SetSettings(Settings);
        controlBoxViewModel.SetSettings(Settings);
    }

    private void GeneralSettingsChanged(WelteZa.Common.Settings.CommonSettings settings)
    {
        clusterViewModel.FontSize = GeneralSettings.FontSize;
    }

    private void BasisChangedHandler(IBasis basis)
    {
        clusterViewModel.SetBasis(basis.Type, basis.Value);
    }
}
