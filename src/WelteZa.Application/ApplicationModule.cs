using System.Windows;

using Prism.Ioc;
using Prism.Modularity;

using WelteZa.Connectors.Manager;
using WelteZa.Core;
using WelteZa.UI.Localization;

namespace WelteZa.Application
{
    /// <summary>
    /// The shell: its texts, the exchange's connectors, and the window with the menus and the
    /// open tabs, which are restored at start and saved when the window closes.
    /// </summary>
    public class ApplicationModule : IModule
    {
        public static Window CreateShell(IContainerProvider containerProvider)
        {
            // The simulated exchange stands in for the exchange's servers; registered after every
            // module, so the restored tabs find its connectors.
            ConnectorsManager.Register(new Exchange.SimulatedExchangeFactory());

            var layoutService = containerProvider.Resolve<LayoutService>();
            layoutService.RestoreTabs();

            var shell = new ShellWindow { DataContext = new ShellViewModel(containerProvider) };
            shell.Closing += (_, _) => layoutService.SaveTabs();
            return shell;
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            LanguageService.Current.Register("/WelteZa.Application;component/Localization/Shell-Lang.en-US.xaml");
            LanguageService.Current.Register("/WelteZa.Application;component/Localization/Shell-Lang.ru-RU.xaml");
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
