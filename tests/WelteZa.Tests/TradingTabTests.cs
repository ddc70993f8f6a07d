/*
 * Checks the trading tab end to end against the simulated exchange. Shell builds a container from
 * the core and trading tab modules; the tests open tabs through the service and its menus, change
 * DOM settings, and check that every panel picks up the changes. They also check that the tab
 * state written to the StateSettings JSON file restores the same panels and values. The "Exchange"
 * collection makes xUnit run these tests one after another with the other classes in that
 * collection, because they share SimExchange.Connector and the state file.
 */
using Prism.Unity;
using WelteZa.Common.Services;
using WelteZa.Common.Settings;
using WelteZa.Components.DOM;
using WelteZa.Components.DomModules;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager.WPF;
using WelteZa.Core;
using WelteZa.Processing.Clusters.WPF;
using WelteZa.TradingTab;

namespace WelteZa.Tests;

[Collection("Exchange")]
public class TradingTabTests
{
    /// <summary>
    /// Sets the simulated price to 30000 on every call, so each test starts from the same price and
    /// the tab's panels have a price to show.
    /// </summary>
    private static IInstrumentKey Key()
    {
        var key = SimExchange.Key(ExchangeType.FuturesSmartX, "BTCUSDT");
        SimExchange.Connector.SetPrice(key, 30000);
        return key;
    }

    /// <summary>
    /// Reduces the panels to their runtime types in order, so the asserts compare the layout and
    /// its order rather than instances.
    /// </summary>
    private static IEnumerable<Type> PanelTypes(TradingTabViewModel tab) => tab.Panels.Select(x => x.GetType());

    /// <summary>
    /// The core module's layout service, the tab type the trading tab module registers, and the
    /// service's menus (the module's RegisterTypes merges WPF resources, so the service is made here).
    /// </summary>
    private static (LayoutService Layout, TradingTabService Service) Shell()
    {
        // The core module registers first, so the LayoutService resolved below comes from it.
        var container = new UnityContainerExtension();
        new CoreModule().RegisterTypes(container);
        new TradingTabModule().OnInitialized(container);
        var layout = container.Resolve<LayoutService>();
        // The service is built on the resolved layout, so its menu commands open panels and tabs
        // in that same layout.
        return (layout, new TradingTabService(layout));
    }

    /// <summary>
    /// The tab as the program joins it. The trades tape panel loads WPF and is left out.
    /// </summary>
    [Fact]
    public void TabOpensWithDomAddsPanelsFromMenusKeepsThemInStepAndIsRestored()
    {
        var key = Key();
        var (layout, service) = Shell();

        service.AddTradingTab(key);
        var tab = Assert.IsType<TradingTabViewModel>(layout.ActiveTab);
        // The lot widget fills in asynchronously, so this check is retried through
        // SimExchange.Eventually before the panels are inspected.
        SimExchange.Eventually(() => Assert.True(tab.PnlWidget.LotWidget.IsInitialized));
        // A new tab holds the DOM and a FakePanelViewModel filler in the second slot.
        Assert.Equal(new[] { typeof(DomPanelViewModel), typeof(FakePanelViewModel) }, PanelTypes(tab));
        var dom = (DomPanelViewModel)tab.Panels.First();
        Assert.Equal("BTCUSDT", ((ControlBoxViewModel)dom.ControlBoxViewModel!).Symbol.Symbol);
        // These values are set before any other panel exists, so the asserts below show that new
        // panels copy the current values: multiplicator 5 reaches the module, and round level 4
        // becomes grid size 4.
        dom.Multiplicator.Multiplicator = 5;
        dom.Dom.Settings.LabelRoundLevel = 4;

        // Clusters, then the Ax module: the filler goes, and each new panel starts in step.
        service.TradingMenuItems.ElementAt(1).Command.Execute(null);
        service.ModuleMenuItems.First().Command.Execute(null);
        // The clusters panel replaces the filler in slot 1, and the module panel is appended as
        // slot 2.
        Assert.Equal(new[] { typeof(DomPanelViewModel), typeof(ClustersPanelViewModel), typeof(DomModulesPanelViewModel) }, PanelTypes(tab));
        var clusters = (ClustersPanelViewModel)tab.Panels.ElementAt(1);
        var module = (DomModulesPanelViewModel)tab.Panels.ElementAt(2);
        Assert.IsType<DomModuleAxViewModel>(module.DomModule);
        // The DOM and the module share the same track range object rather than copies of it.
        Assert.Same(dom.GetTrackRange(), module.TrackRange);
        Assert.Equal(5, module.DomModule.Multiplicator);
        Assert.Equal(4, clusters.GridSize);
        Assert.Equal(4, module.GridSize);
        Assert.Equal(dom.TradingQuantity, module.TradingQuantity);

        // Later changes reach the panels already there.
        dom.Multiplicator.Multiplicator = 10;
        dom.Dom.Settings.LabelRoundLevel = 2;
        // Selecting the third lot row makes its BaseActive the DOM's trading quantity, and the
        // module follows the DOM.
        tab.PnlWidget.LotWidget.SetByIndex(2);
        Assert.Equal(10, dom.Dom.Multiplicator);
        Assert.Equal(10, module.DomModule.Multiplicator);
        Assert.Equal(2, clusters.GridSize);
        Assert.Equal(2, module.GridSize);
        Assert.Equal(tab.PnlWidget.LotWidget.OrderVolumeRows[2].BaseActive, dom.TradingQuantity);
        Assert.Equal(dom.TradingQuantity, module.TradingQuantity);

        // A fresh StateSettings reads the file back, so the check covers what reached disk rather
        // than the in-memory default instance.
        layout.SaveTabs();
        var saved = new StateSettings();
        saved.SetFileService(FileServiceManager.Default.GetFileService(typeof(StateSettings).FullName + ".json"));
        saved.Load();
        using var restored = new TradingTabViewModel();
        // Single makes sure exactly one TradingTabState section was written; the restored view
        // model is built outside the layout and is disposed by using.
        restored.SetSettings(saved.GetSections<TradingTabState>().Single());

        Assert.Equal(key, restored.InstrumentKey);
        Assert.Equal(PanelTypes(tab), PanelTypes(restored));
        Assert.Equal(tab.Panels.Select(x => x.TabName), restored.Panels.Select(x => x.TabName));
        var restoredModule = (DomModulesPanelViewModel)restored.Panels.ElementAt(2);
        Assert.IsType<DomModuleAxViewModel>(restoredModule.DomModule);
        // The restored values are the last ones set (10 and 2), not the values the panels were
        // created with.
        Assert.Equal(10, restoredModule.DomModule.Multiplicator);
        Assert.Equal(2, ((ClustersPanelViewModel)restored.Panels.ElementAt(1)).GridSize);
        // The shared track range is rebuilt on restore, not just the panel list.
        Assert.Same(((DomPanelViewModel)restored.Panels.First()).GetTrackRange(), restoredModule.TrackRange);
        layout.Close(tab);
    }

    [Fact]
    public void PickerOpensATabOfTheChosenItemsThatFollowTheSavedGeneralSettings()
    {
        var key = Key();
        var (layout, service) = Shell();
        // The general settings are saved, replaced with test values, and put back right after the
        // picker opens the tab, so the asserts only pass if the tab read them when it was created.
        var general = CommonSettings.Default<Core.GeneralSettings>();
        var (autoCenter, mode, wheelStep) = (general.IsAutoCenter, general.DomMode, general.WheelStep);
        (general.IsAutoCenter, general.DomMode, general.WheelStep) = (false, DomMode.Compact, 4);
        // The command is cast to its concrete type so selection can be driven without opening a
        // window.
        var picker = (InstrumentsWindowCommand)service.SelectInstrumentCommand;

        // Choosing the cluster suite item yields a DOM plus a clusters panel, as checked below.
        picker.SelectItem<ClusterSuiteViewModel>();
        picker.SelectInstrument(key);
        (general.IsAutoCenter, general.DomMode, general.WheelStep) = (autoCenter, mode, wheelStep);

        var tab = Assert.IsType<TradingTabViewModel>(layout.ActiveTab);
        Assert.Equal(key, tab.InstrumentKey);
        Assert.Equal(new[] { typeof(DomPanelViewModel), typeof(ClustersPanelViewModel) }, PanelTypes(tab));
        var dom = ((DomPanelViewModel)tab.Panels.First()).Dom;
        // The pairs map as follows: IsAutoCenter to UseAutoCenter, DomMode to Mode, and WheelStep
        // to MouseWheelCount.
        Assert.Equal((false, DomMode.Compact, 4), (dom.UseAutoCenter, dom.Mode, dom.MouseWheelCount));
        layout.Close(tab);
    }

    /// <summary>
    /// At a start the stored tab may come back as the base TabState, before its own state class is
    /// loaded; the restored tab still writes each edit at once.
    /// </summary>
    [Fact]
    public void RestoredTabWritesEachEditAtOnce()
    {
        var key = Key();
        var (layout, service) = Shell();
        service.AddTradingTab(key);
        layout.SaveTabs();
        layout.Close(layout.ActiveTab!);
        var file = FileServiceManager.Default.GetFileService(typeof(StateSettings).FullName + ".json");
        // Renames the stored section type in the file so that it loads as the base TabState.
        file.Write(file.Read()!.Replace("\"TradingTabState\"", "\"TabState\""));
        // Reloads the default StateSettings so that RestoreTabs sees the rewritten file.
        CommonSettings.Default<StateSettings>().Load();

        layout.RestoreTabs();
        var tab = Assert.IsType<TradingTabViewModel>(layout.ActiveTab);
        ((DomPanelViewModel)tab.Panels.First()).Multiplicator.Multiplicator = 20;

        // There is no SaveTabs call here, so reading the file shows that the multiplicator edit of
        // 20 was written when it was made.
        var saved = new StateSettings();
        saved.SetFileService(file);
        saved.Load();
        using var restored = new TradingTabViewModel();
        // Queries the base TabState type, the type the rewritten file names.
        restored.SetSettings(saved.GetSections<TabState>().Single());
        Assert.Equal(20, ((DomPanelViewModel)restored.Panels.First()).Multiplicator.Multiplicator);
        layout.Close(tab);
    }

    [Fact]
    public void ClosedPanelLeavesTabAndStateAndALonePanelGetsAFiller()
    {
        var key = Key();
        using var tab = new TradingTabViewModel();
        // The test keeps the state object so it can read the panel sections the tab writes into
        // it.
        var state = new TradingTabState { InstrumentKey = key };
        tab.SetInstrumentKey(key);
        tab.SetSettings(state, true);
        var dom = new DomViewModel();
        dom.SetInstrumentKey(key);
        var module = new DomModuleTxViewModel();
        module.SetInstrumentKey(key);

        // Each added panel records a section, "DOM" and "DomModulesTx", in the order the panels
        // were added.
        tab.AddNewPanels(dom, module);
        Assert.Equal(new[] { "DOM", "DomModulesTx" }, state.GetSections<TradingTabPanelState>().Select(x => x.PanelType));
        // The first panel, the DOM, cannot be closed.
        Assert.False(tab.Panels.First().AllowClose);

        // Closing the module leaves the DOM alone, so a filler is added and its state section
        // reads "Fake".
        tab.Panels.Last().CloseCommand.Execute(null);
        Assert.Equal(new[] { typeof(DomPanelViewModel), typeof(FakePanelViewModel) }, PanelTypes(tab));
        Assert.Equal(new[] { "DOM", "Fake" }, state.GetSections<TradingTabPanelState>().Select(x => x.PanelType));
    }

    [Fact]
    public void SavedPanelTypesMapBackAndUnknownOnesAreSkippedOrRefused()
    {
        var key = Key();
        // Each module type string must round-trip: from string to panel, then to module model, and
        // back to the same string.
        foreach (var type in new[] { DomModulesPanelViewModel.PanelTypeAIx, DomModulesPanelViewModel.PanelTypeAx, DomModulesPanelViewModel.PanelTypeIx, DomModulesPanelViewModel.PanelTypeTx })
        {
            using var panel = Assert.IsType<DomModulesPanelViewModel>(type.CreatePanelByType());
            panel.InitializeViewModel(type, key);
            Assert.Equal(type, DomModulesPanelViewModel.PanelTypeByModel(panel.DomModule));
        }

        // An unknown or null type yields no panel instead of an exception.
        Assert.Null("Unknown".CreatePanelByType());
        Assert.Null(((string?)null).CreatePanelByType());
        using var panels = new PanelViewModelsCollection();
        // A saved section with an unknown type is skipped, leaving the collection empty.
        panels.AddExistingPanel(key, new TradingTabPanelState { PanelType = "Unknown" });
        Assert.Empty(panels);

        using var modules = new DomModulesPanelViewModel();
        // An unrecognised module type string is refused, and the key can only be given through
        // InitializeViewModel, not through SetInstrumentKey.
        Assert.Throws<ArgumentOutOfRangeException>(() => modules.InitializeViewModel("DomModulesXx", key));
        Assert.Throws<NotSupportedException>(() => modules.SetInstrumentKey(key));
    }
}
