using WelteZa.Common.Settings;

namespace WelteZa.Components.DOM;

/// <summary>
/// Settings of the order book: a grid line every LabelRoundLevel levels, and the offset in price
/// steps between the stop and the limit price of a stop-limit order.
/// </summary>
public class DomSettings : CommonSettings
{
    private const string SectionTypeName = nameof(DomSettings);

    private static readonly FieldSettingsInteger FieldLabelRoundLevel = FieldSettingsBuilder.CreateInteger("labelRoundLevel", 10);
    private static readonly FieldSettingsInteger FieldStopLimitOffset = FieldSettingsBuilder.CreateInteger("stopLimitOffset", 0);

    static DomSettings() => RegisterSectionType<DomSettings>(SectionTypeName);

    public DomSettings() => SectionType = SectionTypeName;

    public int LabelRoundLevel
    {
        get => GetValue(FieldLabelRoundLevel);
        set => SetValue(FieldLabelRoundLevel, value);
    }

    public int StopLimitOffset
    {
        get => GetValue(FieldStopLimitOffset);
        set => SetValue(FieldStopLimitOffset, value);
    }
}
