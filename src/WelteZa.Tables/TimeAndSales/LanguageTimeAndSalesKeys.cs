/*
 * Registers the English and Russian resource dictionaries of the time and sales table with the
 * current language service. Init must run before those texts are looked up.
 */
using WelteZa.UI.Localization;

namespace WelteZa.Tables.TimeAndSales
{
    public static class LanguageTimeAndSalesKeys
    {
        /// <summary>
        /// Registers the table's texts.
        /// </summary>
        public static void Init()
        {
            LanguageService.Current.Register("/WelteZa.Tables;component/Localization/TimeAndSales-Lang.en-US.xaml");
            LanguageService.Current.Register("/WelteZa.Tables;component/Localization/TimeAndSales-Lang.ru-RU.xaml");
        }
    }
}
