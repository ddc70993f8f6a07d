using Prism.Ioc;
using Prism.Modularity;

using WelteZa.UI.Localization;

namespace WelteZa.GeneralSettings
{
    /// <summary>
    /// Registers the general settings window's texts and the command that opens the window.
    /// </summary>
    public class GeneralSettingsModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            LanguageService.Current.Register("/WelteZa.GeneralSettings;component/Localization/GeneralSettings-Lang.en-US.xaml");
            LanguageService.Current.Register("/WelteZa.GeneralSettings;component/Localization/GeneralSettings-Lang.ru-RU.xaml");
            containerRegistry.RegisterSingleton<GeneralSettingsWindowCommand>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
