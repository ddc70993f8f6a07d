/*
 * Holds the localization key of the user positions table and registers the table's English and
 * Russian resource dictionaries with the current language service when Init is called.
 */
using WelteZa.UI.Localization;

namespace WelteZa.Tables.UserPositions
{
    public static class LanguageUserPositionsKeys
    {
        public static readonly ILocalizationKey UserPositionsKey = LocalizationKey.Create();

        /// <summary>
        /// Registers the table's texts.
        /// </summary>
        public static void Init()
        {
            LanguageService.Current.Register("/WelteZa.Tables;component/Localization/UserPositions-Lang.en-US.xaml");
            LanguageService.Current.Register("/WelteZa.Tables;component/Localization/UserPositions-Lang.ru-RU.xaml");
        }
    }
}
