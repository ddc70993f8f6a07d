/*
 * Registers the English and Russian resource dictionaries for the trades settings with the current
 * language service, and exposes the localization keys for the trades settings text.
 */
using WelteZa.UI.Localization;

namespace WelteZa.Components.Trades;

public static class LanguageTradesSettingsKeys
{
    /// <summary>
    /// Adds the en-US and ru-RU dictionaries. The key fields below do not depend on Init, since
    /// static field initializers run before any static member of the class is used, including Init.
    /// </summary>
    public static void Init()
    {
        LanguageService.Current.Register("/WelteZa.Components.Trades;component/Localization/TradesSettings-Lang.en-US.xaml");
        LanguageService.Current.Register("/WelteZa.Components.Trades;component/Localization/TradesSettings-Lang.ru-RU.xaml");
    }

    /// <summary>
    /// Each key is created from a string equal to its field name. Renaming a field does not change
    /// the string that is looked up, and editing a string does not rename the field.
    /// </summary>
    public static readonly ILocalizationKey TradesSettingsKey = LocalizationKey.Create("TradesSettingsKey");
    public static readonly ILocalizationKey UseSegregationKey = LocalizationKey.Create("UseSegregationKey");
    public static readonly ILocalizationKey MinVolumeKey = LocalizationKey.Create("MinVolumeKey");
    public static readonly ILocalizationKey AverageVolumeKey = LocalizationKey.Create("AverageVolumeKey");
    public static readonly ILocalizationKey LargeVolumeKey = LocalizationKey.Create("LargeVolumeKey");
    public static readonly ILocalizationKey MinVolumeElementSizeKey = LocalizationKey.Create("MinVolumeElementSizeKey");
    public static readonly ILocalizationKey AvgVolumeElementSizeKey = LocalizationKey.Create("AvgVolumeElementSizeKey");
    public static readonly ILocalizationKey LargeVolumeElementSizeKey = LocalizationKey.Create("LargeVolumeElementSizeKey");
    public static readonly ILocalizationKey DecimalPlacesKey = LocalizationKey.Create("DecimalPlacesKey");
    public static readonly ILocalizationKey ShowTradeConnectorLineKey = LocalizationKey.Create("ShowTradeConnectorLineKey");
    public static readonly ILocalizationKey ShowVolumeSummaryKey = LocalizationKey.Create("ShowVolumeSummaryKey");
    public static readonly ILocalizationKey ShowAggregatedTradesKey = LocalizationKey.Create("ShowAggregatedTradesKey");
    /// <summary>
    /// IndicatorsKey and the keys after it cover the cumulative volume indicator and the spread
    /// chart options. The keys above them cover segregation, volume thresholds, element sizes and
    /// display toggles.
    /// </summary>
    public static readonly ILocalizationKey IndicatorsKey = LocalizationKey.Create("IndicatorsKey");
    public static readonly ILocalizationKey ShowCumulativeVolumeIndicatorKey = LocalizationKey.Create("ShowCumulativeVolumeIndicatorKey");
    public static readonly ILocalizationKey CumulativeVolumeScaleKey = LocalizationKey.Create("CumulativeVolumeScaleKey");
    public static readonly ILocalizationKey EnableSpreadChartKey = LocalizationKey.Create("EnableSpreadChartKey");
    public static readonly ILocalizationKey ChartScaleKey = LocalizationKey.Create("ChartScaleKey");
}
