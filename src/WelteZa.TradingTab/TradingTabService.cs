/*
 * Opens trading tabs and adds panels to them from menus and the instrument picker. The field
 * initializer builds an instruments command that lists the trading items and the four DOM module
 * items. The constructor sets AddTradingTab as that command's handler and builds the trading and
 * module menu lists, each entry being a command that calls AddOrUpdateTradingTab for one view
 * model type. That method adds a panel to the active trading tab; when no trading tab is active,
 * it runs the picker with that type preselected so a new tab is created.
 */
namespace WelteZa.TradingTab;

using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using WelteZa.Common.Settings;
using WelteZa.Components.Candles;
using WelteZa.Components.DOM;
using WelteZa.Components.DomModules;
using WelteZa.Components.Trades;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager.Instruments;
using WelteZa.Connectors.Manager.WPF;
using WelteZa.Core;
using WelteZa.Processing.Clusters.WPF;
using WelteZa.UI.Icons;
using WelteZa.UI.Kit;
using DomModuleType = WelteZa.Components.DomModules.DomModuleType;

internal class TradingTabService : ITradingTabService, ITradingTabManager
{
    private readonly IApplicationTabProvider tabProvider;
    private readonly List<MenuItem> tradingMenuItems;
    private readonly List<MenuItem> moduleMenuItems;

    /// <summary>
    /// The DOM entry is the only one whose two flags are true and false; every other entry uses
    /// false and true.
    /// </summary>
    private readonly InstrumentsWindowCommand instrumentsCommand = new InstrumentsWindowCommand()
        .AddTradingItem<DomViewModel>(TradingTabKeys.DomItemKey, true, false)
        .AddTradingItem<TradesViewModel>(TradingTabKeys.TimeAndSalesItemKey, false, true)
        .AddTradingItem<ClusterSuiteViewModel>(TradingTabKeys.ClusterItemKey, false, true)
        .AddTradingItem<CandlesViewModel>(TradingTabKeys.CandleChartItemKey, false, true)
        .AddModuleItem<DomModuleAIxViewModel>(DomModuleType.AIx, false, true)
        .AddModuleItem<DomModuleAxViewModel>(DomModuleType.Ax, false, true)
        .AddModuleItem<DomModuleIxViewModel>(DomModuleType.Ix, false, true)
        .AddModuleItem<DomModuleTxViewModel>(DomModuleType.Tx, false, true);

    public TradingTabService(IApplicationTabProvider tabProvider)
    {
        this.tabProvider = tabProvider;

        instrumentsCommand.SetHandler(AddTradingTab);
        tradingMenuItems = new List<MenuItem>
        {
            new()
            {
                HeaderKey = TradingTabKeys.TimeAndSalesItemKey,
                IconKey = IconsSvg.DealFeedIcon,
                Command = new DelegateCommand(() => AddOrUpdateTradingTab<TradesViewModel>()),
            },
            new()
            {
                HeaderKey = TradingTabKeys.ClusterItemKey,
                IconKey = IconsSvg.ClusterIcon,
                Command = new DelegateCommand(() => AddOrUpdateTradingTab<ClusterSuiteViewModel>()),
            },
            new()
            {
                HeaderKey = TradingTabKeys.CandleChartItemKey,
                IconKey = IconsSvg.MenuCandlesIcon,
                Command = new DelegateCommand(() => AddOrUpdateTradingTab<CandlesViewModel>()),
            },
        };
        moduleMenuItems = new List<MenuItem>
        {
            new()
            {
                // Module entries store the DomModuleType value in the object-typed HeaderKey,
                // while trading entries store a localization key; the menu order here (Ax, Ix,
                // AIx, Tx) differs from the order in the instruments command.
                HeaderKey = DomModuleType.Ax,
                IconKey = IconsSvg.MenuModule_Ax_Icon,
                Command = new DelegateCommand(() => AddOrUpdateTradingTab<DomModuleAxViewModel>()),
            },
            new()
            {
                HeaderKey = DomModuleType.Ix,
                IconKey = IconsSvg.MenuModule_Ix_Icon,
                Command = new DelegateCommand(() => AddOrUpdateTradingTab<DomModuleIxViewModel>()),
            },
            new()
            {
                HeaderKey = DomModuleType.AIx,
                IconKey = IconsSvg.MenuModule_AIx_Icon,
                Command = new DelegateCommand(() => AddOrUpdateTradingTab<DomModuleAIxViewModel>()),
            },
            new()
            {
                HeaderKey = DomModuleType.Tx,
                IconKey = IconsSvg.MenuModule_T_Icon,
                Command = new DelegateCommand(() => AddOrUpdateTradingTab<DomModuleTxViewModel>()),
            },
        };
    }

    /// <inheritdoc/>
    public ICommand SelectInstrumentCommand => instrumentsCommand;

    /// <inheritdoc/>
    public IEnumerable<MenuItem> TradingMenuItems => tradingMenuItems;

    /// <inheritdoc/>
    public IEnumerable<MenuItem> ModuleMenuItems => moduleMenuItems;

    /// <summary>
    /// Adds a new trading tab with a DOM panel for the instrument.
    /// </summary>
    /// <param name="instrumentKey">Instrument key to adding new tab.</param>
    public void AddTradingTab(IInstrumentKey instrumentKey)
    {
        // Every tab opened through this overload starts with exactly one DOM model keyed to the
        // given instrument.
        var model = new DomViewModel();
        model.SetInstrumentKey(instrumentKey);
        AddTradingTab(instrumentKey, new InstrumentViewModel[] { model });
    }

    private void AddOrUpdateTradingTab<TViewModel>()
        where TViewModel : InstrumentViewModel, new()
    {
        // Only a TradingTabViewModel counts as an active trading tab; any other tab, or no active
        // tab, takes the else branch. The new model takes the tab's current instrument key.
        if (tabProvider.ActiveTab is TradingTabViewModel currentTab)
        {
            var model = new TViewModel();
            model.SetInstrumentKey(currentTab.InstrumentKey);
            currentTab.AddNewPanels(model);
        }
        else
        {
            // Clearing the editable selections first leaves TViewModel as the only editable item
            // selected when the command runs.
            instrumentsCommand.UnselectEditableItems();
            instrumentsCommand.SelectItem<TViewModel>();
            instrumentsCommand.Execute(default);
        }
    }

    private void AddTradingTab(IInstrumentKey instrumentKey, IEnumerable<InstrumentViewModel> models)
    {
        var tabState = new TradingTabState
        {
            InstrumentKey = instrumentKey,
        };

        // The state is registered with the default StateSettings before the tab exists, and the
        // same object is then handed to the tab through SetSettings.
        CommonSettings.Default<StateSettings>().TryAdd(tabState);

        var tradingTab = new TradingTabViewModel();
        tradingTab.SetInstrumentKey(instrumentKey);
        tradingTab.SetSettings(tabState, true);
        tradingTab.AddNewPanels(models.ToArray());
        // The tab is added to the provider only if at least one panel was created, so a model list
        // that produced no panels does not leave an empty tab.
        if (tradingTab.Panels.Any())
        {
            tabProvider.Add(tradingTab);
        }
    }
}
