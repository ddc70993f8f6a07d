using WelteZa.UI.Localization;

namespace WelteZa.TradingTab;

/// <summary>
/// Represents key for localization.
/// </summary>
public static class TradingTabKeys
{
    /// <summary>
    /// Key for settings button title.
    /// </summary>
    public static readonly ILocalizationKey SettingsTitleKey = LocalizationKey.Create(nameof(SettingsTitleKey));

    /// <summary>
    /// Key for settings button tooltip.
    /// </summary>
    public static readonly ILocalizationKey SettingsTooltipKey = LocalizationKey.Create(nameof(SettingsTooltipKey));

    /// <summary>
    /// Key for composite dom item.
    /// </summary>
    public static readonly ILocalizationKey DomItemKey = LocalizationKey.Create(nameof(DomItemKey));

    /// <summary>
    /// Key for composite time and sales item.
    /// </summary>
    public static readonly ILocalizationKey TimeAndSalesItemKey = LocalizationKey.Create(nameof(TimeAndSalesItemKey));

    /// <summary>
    /// Key for composite cluster item.
    /// </summary>
    public static readonly ILocalizationKey ClusterItemKey = LocalizationKey.Create(nameof(ClusterItemKey));

    /// <summary>
    /// Key for composite candles item.
    /// </summary>
    public static readonly ILocalizationKey CandleChartItemKey = LocalizationKey.Create(nameof(CandleChartItemKey));

    /// <summary>
    /// Key for modules item.
    /// </summary>
    public static readonly ILocalizationKey ModuleCaptionKey = LocalizationKey.Create(nameof(ModuleCaptionKey));
}
