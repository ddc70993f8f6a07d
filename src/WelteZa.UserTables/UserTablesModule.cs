/*
 * Wires the user tables into a Prism application. Prism runs RegisterTypes before OnInitialized.
 * RegisterTypes merges the XAML templates, initializes the language keys and registers the manager
 * as a singleton. OnInitialized then resolves that manager and the layout service and registers
 * each of the six tab types under its TabType constant.
 */
using System.Collections.ObjectModel;
using System.Windows;

using Prism.Ioc;
using Prism.Modularity;

using WelteZa.Core;
using WelteZa.Extensions;
using WelteZa.Tables.TimeAndSales;
using WelteZa.Tables.UserBalances;
using WelteZa.Tables.UserDeals;
using WelteZa.Tables.UserOrders;
using WelteZa.Tables.UserPositions;
using WelteZa.Tables.Watchlist;

namespace WelteZa.UserTables
{
    [Module(ModuleName = nameof(UserTablesModule))]
    public class UserTablesModule : IModule
    {
        /// <summary>
        /// Describes the module for a module catalog by its assembly-qualified type name, with an
        /// empty dependency list.
        /// </summary>
        public static ModuleInfo GetModuleInfo()
        {
            return new ModuleInfo
            {
                ModuleName = nameof(UserTablesModule),
                ModuleType = typeof(UserTablesModule).AssemblyQualifiedName,
                DependsOn = new Collection<string>(),
            };
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            var layoutService = containerProvider.Resolve<ILayoutService>();
            var userTablesManager = containerProvider.Resolve<IUserTablesManager>();

            // These four registrations pass null as the second argument, so only the positions and
            // watchlist registrations below supply a function that builds the tab.
            layoutService.RegisterTabType<TimeAndSalesTabViewModel>(TimeAndSalesTabViewModel.TabType, null);
            layoutService.RegisterTabType<UserBalancesTabViewModel>(UserBalancesTabViewModel.TabType, null);
            layoutService.RegisterTabType<UserDealsTabViewModel>(UserDealsTabViewModel.TabType, null);
            layoutService.RegisterTabType<UserOrdersTabViewModel>(UserOrdersTabViewModel.TabType, null);

            // Going through the manager means that positions tabs built here have their rows' open
            // handler wired to AddTradingTab.
            layoutService.RegisterTabType<UserPositionsTabViewModel>(UserPositionsTabViewModel.TabType, userTablesManager.GetUserPositionsTable);
            // A lambda is needed here because a method group does not fill in optional parameters,
            // so GetWatchlistTable cannot convert directly to a parameterless delegate.
            layoutService.RegisterTabType<WatchlistTabViewModel>(WatchlistTabViewModel.TabType, () => userTablesManager.GetWatchlistTable());
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            Application.Current.MergeResource("/WelteZa.UserTables;component/Views/UserTablesTemplates.xaml");
            LanguageUserBalancesKeys.Init();
            LanguageUserDealsKeys.Init();
            LanguageUserOrdersKeys.Init();
            LanguageUserPositionsKeys.Init();
            LanguageTimeAndSalesKeys.Init();
            LanguageWatchlistKeys.Init();
            // Registered as a singleton, so every resolve, including the one in OnInitialized,
            // gets the same manager instance.
            containerRegistry.RegisterSingleton<IUserTablesManager, UserTablesManager>();
        }
    }
}
