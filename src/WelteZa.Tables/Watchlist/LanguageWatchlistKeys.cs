/*
 * Holds the localization key of the watchlist table and registers its English and Russian resource
 * dictionaries with the current language service when Init is called.
 */
using WelteZa.UI.Localization;

namespace WelteZa.Tables.Watchlist
{
    public static class LanguageWatchlistKeys
    {
        public static readonly ILocalizationKey WatchlistKey = LocalizationKey.Create();

        /// <summary>
        /// Registers the table's texts.
        /// </summary>
        public static void Init()
        {
            LanguageService.Current.Register("/WelteZa.Tables;component/Localization/Watchlist-Lang.en-US.xaml");
            LanguageService.Current.Register("/WelteZa.Tables;component/Localization/Watchlist-Lang.ru-RU.xaml");
        }
    }
}
