/*
 * Declares the localization keys for the lot widget's texts and registers its English and Russian
 * resource dictionaries with the current language service.
 */
using WelteZa.UI.Localization;

namespace WelteZa.Components.PnlWidget
{
	public static class LanguagePnlWidgetKeys
	{
		/// <summary>
		/// Each key's identifier is its own field name through nameof, so renaming a field changes
		/// the key that the resource files must contain.
		/// </summary>
		public static readonly ILocalizationKey NoApiKeysKey = LocalizationKey.Create(nameof(NoApiKeysKey));
		public static readonly ILocalizationKey NoConnectionKey = LocalizationKey.Create(nameof(NoConnectionKey));

		public static readonly ILocalizationKey ShortKey = LocalizationKey.Create(nameof(ShortKey));
		public static readonly ILocalizationKey LongKey = LocalizationKey.Create(nameof(LongKey));
		public static readonly ILocalizationKey LotKey = LocalizationKey.Create(nameof(LotKey));
		public static readonly ILocalizationKey MinLotKey = LocalizationKey.Create(nameof(MinLotKey));
		public static readonly ILocalizationKey MaxBuyKey = LocalizationKey.Create(nameof(MaxBuyKey));
		public static readonly ILocalizationKey MaxSellKey = LocalizationKey.Create(nameof(MaxSellKey));
		public static readonly ILocalizationKey NotAvailableKey = LocalizationKey.Create(nameof(NotAvailableKey));

		/// <summary>
		/// Registers the en-US and ru-RU dictionaries by pack URI; adding a language needs its own
		/// Register call here.
		/// </summary>
		public static void Init()
		{
			LanguageService.Current.Register("/WelteZa.Components.PnlWidget;component/Localization/PnlWidget-Lang.en-US.xaml");
			LanguageService.Current.Register("/WelteZa.Components.PnlWidget;component/Localization/PnlWidget-Lang.ru-RU.xaml");
		}
	}
}
