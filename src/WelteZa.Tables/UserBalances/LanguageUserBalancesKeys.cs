/*
 * Holds the localization key of the user balances table and registers the table's English and
 * Russian resource dictionaries with the current language service when Init is called.
 */
using WelteZa.UI.Localization;

namespace WelteZa.Tables.UserBalances
{
    public static class LanguageUserBalancesKeys
    {
        public static readonly ILocalizationKey BalanceKey = LocalizationKey.Create();

        /// <summary>
        /// Registers the table's texts.
        /// </summary>
        public static void Init()
        {
            LanguageService.Current.Register("/WelteZa.Tables;component/Localization/UserBalances-Lang.en-US.xaml");
            LanguageService.Current.Register("/WelteZa.Tables;component/Localization/UserBalances-Lang.ru-RU.xaml");
        }
    }
}
