/*
 * Backs the shell's menus and tab strip by resolving the layout and trading tab services from the
 * container and exposing commands that open, close or configure parts of the window. Each command
 * is built once in the constructor. The tab commands pass their parameter straight to
 * LayoutService, while the bot, hot key and toast commands create or show their own windows each
 * time they run.
 */
using System.Windows.Input;

using Prism.Ioc;

using WelteZa.Connectors.GridBot;
using WelteZa.Connectors.TradingBots;
using WelteZa.Core;
using WelteZa.GeneralSettings;
using WelteZa.TradingTab;
using WelteZa.UI.Kit;
using WelteZa.UI.Kit.HotKeys;
using WelteZa.UI.Kit.Toasts;
using WelteZa.UI.Localization;

namespace WelteZa.Application
{
    /// <summary>
    /// The shell's menus and tabs.
    /// </summary>
    public class ShellViewModel : ExNotifyBase
    {
        public ShellViewModel(IContainerProvider containerProvider)
        {
            Layout = containerProvider.Resolve<LayoutService>();
            TradingTab = containerProvider.Resolve<ITradingTabService>();
            GeneralSettingsCommand = containerProvider.Resolve<GeneralSettingsWindowCommand>();
            // The string parameter is handed unchanged to Layout.OpenTab as the tab type.
            OpenTabCommand = new DelegateCommand<string>(tabType => Layout.OpenTab(tabType));
            // Can execute only for a non-null tab whose AllowClose is true, so a null parameter or
            // a tab that forbids closing disables the command.
            CloseTabCommand = new DelegateCommand<ITabDocument>(Layout.Close, tab => tab?.AllowClose == true);
            GridBotsCommand = GridBotSettingsWindowCommand.Instance;
            // Each run builds a new tool window, so repeated use opens further windows rather than
            // reusing one.
            TradingBotsCommand = new DelegateCommand(() => new ExToolWindow
            {
                // The view registers the bots' texts, so it comes before the title.
                Content = new TradingBotsView(),
                Title = LanguageService.Current.Localize("TradingBotsKey"),
                Width = 900,
                Height = 400
            }.ForceActivate());
            HotKeysCommand = new DelegateCommand(() => HotKeysManager.Instance.ShowHotKeysWindow());
            ToastSettingsCommand = new DelegateCommand(() => new ToastSettingsWindow().ForceActivate());
        }

        public LayoutService Layout { get; }

        public ITradingTabService TradingTab { get; }

        public ICommand GeneralSettingsCommand { get; }

        /// <summary>
        /// Opens a tab of the type given as parameter.
        /// </summary>
        public ICommand OpenTabCommand { get; }

        public ICommand CloseTabCommand { get; }

        public ICommand GridBotsCommand { get; }

        public ICommand TradingBotsCommand { get; }

        public ICommand HotKeysCommand { get; }

        public ICommand ToastSettingsCommand { get; }
    }
}
