namespace WelteZa.TradingTab;

using WelteZa.Components.Candles;
using WelteZa.Components.DOM;
using WelteZa.Components.DomModules;
using WelteZa.Components.Trades;
using WelteZa.Connectors.Manager.WPF;
using WelteZa.Processing.Clusters.WPF;

internal static class TradingTabPanelExtensions
{
    /// <summary>
    /// Maps a saved panel type string back to a new, empty panel; returns null for null or any
    /// unknown string, so callers must handle a missing panel.
    /// </summary>
    public static PanelViewModel? CreatePanelByType(this string? panelType)
    {
        PanelViewModel? panel = null;
        switch (panelType)
        {
            case CandleChartPanelViewModel.PanelType:
                panel = new CandleChartPanelViewModel();
                break;

            case "Clusters":
                panel = new ClustersPanelViewModel();
                break;

            // All four module type strings restore to the same panel class; the specific module
            // comes from the view model set later.
            case "DomModulesAx":
            case "DomModuleAIx":
            case "DomModulesTx":
            case "DomModulesIx":
                panel = new DomModulesPanelViewModel();
                break;

            case "DOM":
                panel = new DomPanelViewModel();
                break;

            case "Trades":
                panel = new TradesPanelViewModel();
                break;

            case "Fake":
                panel = new FakePanelViewModel();
                break;
        }

        return panel;
    }

    /// <summary>
    /// Reverse of CreatePanelByType: the returned panelType must be a string CreatePanelByType
    /// accepts, or the saved panel cannot be restored.
    /// </summary>
    public static PanelViewModel CreatePanel<TViewModel>(this TViewModel model, out string? panelType)
        where TViewModel : InstrumentViewModel
    {
        PanelViewModel? panel = null;
        panelType = null;
        if (model is CandlesViewModel)
        {
            panel = new CandleChartPanelViewModel();
            panelType = CandleChartPanelViewModel.PanelType;
        }
        else if (model is ClusterSuiteViewModel)
        {
            panel = new ClustersPanelViewModel();
            panelType = "Clusters";
        }
        else if (model is DomModuleViewModel module)
        {
            panel = new DomModulesPanelViewModel();
            panelType = DomModulesPanelViewModel.PanelTypeByModel(module);
        }
        else if (model is DomViewModel)
        {
            panel = new DomPanelViewModel
            {
                MinWidth = 200,
            };
            panelType = "DOM";
        }
        else if (model is TradesViewModel)
        {
            panel = new TradesPanelViewModel();
            panelType = "Trades";
        }

        // Any model type not listed above leaves panel null, and this line then throws a
        // NullReferenceException.
        panel!.SetViewModel(model);
        return panel;
    }
}
