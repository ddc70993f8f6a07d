/*
 * Declares the localization keys used for the GridBot labels and registers the assembly's English
 * and Russian XAML dictionaries with the language service. Each key is created from a string equal
 * to its field name.
 */
using WelteZa.UI.Localization;

namespace WelteZa.Connectors.GridBot;

/// <summary>
/// Localization keys for current assembly.
/// </summary>
public static class LocalizationKeys
{
    /// <summary>
    /// Registers the en-US dictionary, which matches the assembly's neutral resource language, and
    /// then the ru-RU one, both as pack URIs into this assembly's Localization folder.
    /// </summary>
    public static void Init()
    {
        LanguageService.Current.Register("/WelteZa.Connectors.GridBot;component/Localization/GridBot-Lang.en-US.xaml");
        LanguageService.Current.Register("/WelteZa.Connectors.GridBot;component/Localization/GridBot-Lang.ru-RU.xaml");
    }

    /// <summary>
    /// The static initializer creates these fields in declaration order on first use of the class,
    /// whether or not Init has run.
    /// </summary>
    public static readonly ILocalizationKey NewCommandKey = LocalizationKey.Create("NewCommandKey");
    public static readonly ILocalizationKey ApplyCommandKey = LocalizationKey.Create("ApplyCommandKey");
    public static readonly ILocalizationKey CancelCommandKey = LocalizationKey.Create("CancelCommandKey");
    public static readonly ILocalizationKey BotNameKey = LocalizationKey.Create("BotNameKey");
    public static readonly ILocalizationKey BotInstrumentKey = LocalizationKey.Create("BotInstrumentKey");
    public static readonly ILocalizationKey BotMarketKey = LocalizationKey.Create("BotMarketKey");
    public static readonly ILocalizationKey BotPositionKey = LocalizationKey.Create("BotPositionKey");
    public static readonly ILocalizationKey InitSettingsKey = LocalizationKey.Create("InitSettingsKey");
    public static readonly ILocalizationKey InitOrderSideKey = LocalizationKey.Create("InitOrderSideKey");
    public static readonly ILocalizationKey InitPriceIsMarketKey = LocalizationKey.Create("InitPriceIsMarketKey");
    public static readonly ILocalizationKey InitPriceKey = LocalizationKey.Create("InitPriceKey");
    public static readonly ILocalizationKey InitQuantityKey = LocalizationKey.Create("InitQuantityKey");
    public static readonly ILocalizationKey CommissionKey = LocalizationKey.Create("CommissionKey");
    public static readonly ILocalizationKey GridSettingsKey = LocalizationKey.Create("GridSettingsKey");
    public static readonly ILocalizationKey GridQuantityKey = LocalizationKey.Create("GridQuantityKey");
    public static readonly ILocalizationKey GridStepKey = LocalizationKey.Create("GridStepKey");
    public static readonly ILocalizationKey StopSettingsKey = LocalizationKey.Create("StopSettingsKey");
    public static readonly ILocalizationKey HighestPriceKey = LocalizationKey.Create("HighestPriceKey");
    public static readonly ILocalizationKey LowestPriceKey = LocalizationKey.Create("LowestPriceKey");
    public static readonly ILocalizationKey NotSelectedKey = LocalizationKey.Create("NotSelectedKey");
}
