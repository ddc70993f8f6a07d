/*
 * Stores the candle chart's settings as a registered section with one field, ShowVolume, whose
 * default is true.
 */
using WelteZa.Common.Settings;

namespace WelteZa.Components.Candles;

/// <summary>
/// Settings of the candle chart.
/// </summary>
public class CandlesSettings : CommonSettings
{
    private const string SectionTypeName = nameof(CandlesSettings);

    private static readonly FieldSettingsBool FieldShowVolume = FieldSettingsBuilder.CreateBool("showVolume", true);

    /// <summary>
    /// Registration runs in the static constructor, once per type.
    /// </summary>
    static CandlesSettings() => RegisterSectionType<CandlesSettings>(SectionTypeName);

    public CandlesSettings() => SectionType = SectionTypeName;

    public bool ShowVolume
    {
        get => GetValue(FieldShowVolume);
        set => SetValue(FieldShowVolume, value);
    }
}
