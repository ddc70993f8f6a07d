/*
 * Prism module that plugs the trading tab into the application. RegisterTypes loads the English
 * and Russian localization dictionaries, merges the panel and tab view resources into the
 * application and registers the service under both of its interfaces. OnInitialized then registers
 * TradingTabViewModel with the layout service under the tab type "TradingTab", the same string
 * TradingTabState writes as its TabType.
 */
using System.Collections.ObjectModel;
using Prism.Ioc;
using Prism.Modularity;
using WelteZa.Core;
using WelteZa.Extensions;
using WelteZa.UI.Localization;

namespace WelteZa.TradingTab;

using System.Windows;

/// <summary>
/// Represents trading tab as module.
/// </summary>
[Module(ModuleName = nameof(TradingTabModule))]
public class TradingTabModule : IModule
{
    public static ModuleInfo GetModuleInfo()
    {
        // DependsOn is an empty collection, so no other module is listed as a prerequisite for
        // loading this one.
        return new ModuleInfo
        {
            ModuleName = nameof(TradingTabModule),
            ModuleType = typeof(TradingTabModule).AssemblyQualifiedName!,
            DependsOn = new Collection<string>(),
        };
    }

    public void OnInitialized(IContainerProvider containerProvider)
    {
        containerProvider.Resolve<ILayoutService>()
            .RegisterTabType<TradingTabViewModel>("TradingTab");
    }

    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        LanguageService.Current.Register(
            @"/WelteZa.TradingTab;component/Localization/TradingTab-Lang.en-US.xaml");
        LanguageService.Current.Register(
            @"/WelteZa.TradingTab;component/Localization/TradingTab-Lang.ru-RU.xaml");

        Application.Current.MergeResource(@"/WelteZa.TradingTab;component/Views/CandleChartPanel.xaml");
        Application.Current.MergeResource(@"/WelteZa.TradingTab;component/Views/ClustersPanel.xaml");
        Application.Current.MergeResource(@"/WelteZa.TradingTab;component/Views/DomModulesPanel.xaml");
        Application.Current.MergeResource(@"/WelteZa.TradingTab;component/Views/DomPanel.xaml");
        Application.Current.MergeResource(@"/WelteZa.TradingTab;component/Views/TradesPanel.xaml");
        Application.Current.MergeResource(@"/WelteZa.TradingTab;component/Views/TradingTab.xaml");

        // Both interfaces map to TradingTabService, which implements each of them.
        containerRegistry.RegisterSingleton<ITradingTabService, TradingTabService>();
        containerRegistry.RegisterSingleton<ITradingTabManager, TradingTabService>();
    }
}
