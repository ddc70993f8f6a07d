/*
 * Holds the localization key of the user orders table and registers the table's English and
 * Russian resource dictionaries with the current language service when Init is called.
 */
using WelteZa.UI.Localization;

namespace WelteZa.Tables.UserOrders
{
    public static class LanguageUserOrdersKeys
    {
        public static readonly ILocalizationKey UserOrdersKey = LocalizationKey.Create();

        /// <summary>
        /// Registers the table's texts.
        /// </summary>
        public static void Init()
        {
            LanguageService.Current.Register("/WelteZa.Tables;component/Localization/UserOrders-Lang.en-US.xaml");
            LanguageService.Current.Register("/WelteZa.Tables;component/Localization/UserOrders-Lang.ru-RU.xaml");
        }
    }
}
