/*
 * Holds the localization key of the user deals table and registers its English and Russian
 * resource dictionaries with the current language service when Init is called.
 */
using WelteZa.UI.Localization;

namespace WelteZa.Tables.UserDeals
{
    public static class LanguageUserDealsKeys
    {
        public static readonly ILocalizationKey UserDealsKey = LocalizationKey.Create();

        /// <summary>
        /// Registers the table's texts.
        /// </summary>
        public static void Init()
        {
            LanguageService.Current.Register("/WelteZa.Tables;component/Localization/UserDeals-Lang.en-US.xaml");
            LanguageService.Current.Register("/WelteZa.Tables;component/Localization/UserDeals-Lang.ru-RU.xaml");
        }
    }
}
