/*
 * Declares the localization keys used by the hot keys window, such as its title, buttons, column
 * headers, side and tooltip texts, error and confirmation messages. Each key is created from its
 * own field name through nameof, so renaming a field also changes the key string the language
 * dictionaries must contain. Init registers the English and Russian resource dictionaries of this
 * assembly with the current language service. It adds both cultures with every call, so repeated
 * calls repeat the registration.
 */
using WelteZa.UI.Localization;

namespace WelteZa.UI.Kit.HotKeys
{
    public static class LanguageHotKeysWindowKeys
    {
        public static readonly ILocalizationKey WindowTitleKey = LocalizationKey.Create(nameof(WindowTitleKey));
        public static readonly ILocalizationKey ApplyButtonKey = LocalizationKey.Create(nameof(ApplyButtonKey));
        public static readonly ILocalizationKey RestoreDefaultButtonKey = LocalizationKey.Create(nameof(RestoreDefaultButtonKey));
        public static readonly ILocalizationKey CancelButtonKey = LocalizationKey.Create(nameof(CancelButtonKey));
        public static readonly ILocalizationKey ActionKey = LocalizationKey.Create(nameof(ActionKey));
        public static readonly ILocalizationKey PrimaryKeyCombinationKey = LocalizationKey.Create(nameof(PrimaryKeyCombinationKey));
        public static readonly ILocalizationKey SecondaryKeyCombinationKey = LocalizationKey.Create(nameof(SecondaryKeyCombinationKey));
        public static readonly ILocalizationKey SideKey = LocalizationKey.Create(nameof(SideKey));
        public static readonly ILocalizationKey ForbiddenErrorKey = LocalizationKey.Create(nameof(ForbiddenErrorKey));
        public static readonly ILocalizationKey LimitTooltipKey = LocalizationKey.Create(nameof(LimitTooltipKey));
        public static readonly ILocalizationKey MarketTooltipKey = LocalizationKey.Create(nameof(MarketTooltipKey));
        public static readonly ILocalizationKey ChangeMultiplicatorKey = LocalizationKey.Create(nameof(ChangeMultiplicatorKey));
        public static readonly ILocalizationKey ChangeLotKey = LocalizationKey.Create(nameof(ChangeLotKey));
        public static readonly ILocalizationKey ConfirmationMessageKey = LocalizationKey.Create(nameof(ConfirmationMessageKey));

        public static void Init()
        {
            LanguageService.Current.Register("/WelteZa.UI.Kit.HotKeys;component/Localization/HotKeys-Lang.en-US.xaml");
            LanguageService.Current.Register("/WelteZa.UI.Kit.HotKeys;component/Localization/HotKeys-Lang.ru-RU.xaml");
        }
    }
}
