/*
 * Factory helpers that map between panel type strings and panel view models. CreatePanelByType
 * turns a stored panel type string into an empty panel. CreatePanel picks the panel for an
 * instrument view model, reports the matching type string and attaches the model to the panel.
 */
namespace WelteZa.TradingTab;

using WelteZa.Components.Candles;
using WelteZa.Components.DOM;
using WelteZa.Components.DomModules;
using WelteZa.Components.Trades;
using WelteZa.Connectors.Manager.WPF;
using WelteZa.Processing.Clusters.WPF;

internal static class TradingTabPanelExtensions
{
    public static PanelViewModel? CreatePanelByType(this string? panelType)
    {
        PanelViewModel? panel = null;
        // A null or unknown string matches no case and yields null; the four module type strings
        // all produce the same DomModulesPanelViewModel class.
        switch (panelType)
        {
            case CandleChartPanelViewModel.PanelType:
                panel = new CandleChartPanelViewModel();
                break;

            case ClustersPanelViewModel.PanelType:
                panel = new ClustersPanelViewModel();
                break;

            case DomModulesPanelViewModel.PanelTypeAx:
            case DomModulesPanelViewModel.PanelTypeAIx:
            case DomModulesPanelViewModel.PanelTypeTx:
            case DomModulesPanelViewModel.PanelTypeIx:
                panel = new DomModulesPanelViewModel();
                break;

            case DomPanelViewModel.PanelType:
                panel = new DomPanelViewModel();
                break;

            case TradesPanelViewModel.PanelType:
                panel = new TradesPanelViewModel();
                break;

            case FakePanelViewModel.PanelType:
                panel = new FakePanelViewModel();
                break;
        }

        return panel;
    }

    public static PanelViewModel CreatePanel<TViewModel>(this TViewModel model, out string? panelType)
        where TViewModel : InstrumentViewModel
    {
        PanelViewModel? panel = null;
        panelType = null;
        // The type checks run in order and the first match wins, so a model that passes more than
        // one check takes the earliest branch.
        if (model is CandlesViewModel)
        {
            panel = new CandleChartPanelViewModel();
            panelType = CandleChartPanelViewModel.PanelType;
        }
        else if (model is ClusterSuiteViewModel)
        {
            panel = new ClustersPanelViewModel();
            panelType = ClustersPanelViewModel.PanelType;
        }
        else if (model is DomModuleViewModel module)
        {
            panel = new DomModulesPanelViewModel();
            panelType = DomModulesPanelViewModel.PanelTypeByModel(module);
        }
        else if (model is DomViewModel)
        {
            // The DOM panel gets a minimum width of 200, which the one-shot MinWidth setter
            // accepts because the new panel has not yet restored its layout.
            panel = new DomPanelViewModel
            {
                MinWidth = 200,
            };
            panelType = DomPanelViewModel.PanelType;
        }
        else if (model is TradesViewModel)
        {
            panel = new TradesPanelViewModel();
            panelType = TradesPanelViewModel.PanelType;
        }

        // For a model of any other type, panel is still null here and this call throws a
        // NullReferenceException.
        panel!.SetViewModel(model);
        return panel;
    }
}
