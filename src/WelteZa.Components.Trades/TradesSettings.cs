/*
 * Defines the trades settings section: each property reads and writes a named field through
 * CommonSettings, and the section type name is registered once for the type. GetRadius maps a
 * trade quantity to a marker radius using three quantity thresholds and three radii, and it skips
 * any threshold that is not above zero.
 */
using WelteZa.Common.Settings;

namespace WelteZa.Components.Trades;

public class TradesSettings : CommonSettings
{
    /// <summary>
    /// The static constructor registers this name and the instance constructor assigns it, so both
    /// use the same constant.
    /// </summary>
    private const string SectionTypeName = "TradesSettings";
    private static readonly FieldSettingsBool FieldUseSegregation = FieldSettingsBuilder.CreateBool("useSegregation");
    /// <summary>
    /// No value is passed for the thresholds; GetRadius treats any threshold not above zero as
    /// unset.
    /// </summary>
    private static readonly FieldSettingsDecimal FieldSmallItemValue = FieldSettingsBuilder.CreateDecimal("smallItemValue");
    private static readonly FieldSettingsDecimal FieldMiddleItemValue = FieldSettingsBuilder.CreateDecimal("middleItemValue");
    private static readonly FieldSettingsDecimal FieldLargeItemValue = FieldSettingsBuilder.CreateDecimal("largeItemValue");
    /// <summary>
    /// The radii are created with 5, 10 and 15 for small, middle and large.
    /// </summary>
    private static readonly FieldSettingsFloat FieldSmallRadius = FieldSettingsBuilder.CreateFloat("smallRadius", 5);
    private static readonly FieldSettingsFloat FieldMiddleRadius = FieldSettingsBuilder.CreateFloat("middleRadius", 10);
    private static readonly FieldSettingsFloat FieldLargeRadius = FieldSettingsBuilder.CreateFloat("largeRadius", 15);
    private static readonly FieldSettingsInteger FieldDecimalPlaces = FieldSettingsBuilder.CreateInteger("decimalPlaces");
    private static readonly FieldSettingsBool FieldShowConnectorLine = FieldSettingsBuilder.CreateBool("showConnectorLine", true);
    private static readonly FieldSettingsBool FieldShowAgregateQuantities = FieldSettingsBuilder.CreateBool("showAgregateQuantities");
    private static readonly FieldSettingsBool FieldShowCumulativeVolumeIndicator = FieldSettingsBuilder.CreateBool("showCumulativeVolumeIndicator");
    /// <summary>
    /// Created with 50; TradeLevelsUpdater copies it to the ladder as CumulativeVolumePercent.
    /// </summary>
    private static readonly FieldSettingsInteger FieldCumulativeVolumePercent = FieldSettingsBuilder.CreateInteger("cumulativeVolumePercent", 50);
    private static readonly FieldSettingsBool FieldEnableSpreadChart = FieldSettingsBuilder.CreateBool("enableSpreadChart");
    private static readonly FieldSettingsInteger FieldChartScale = FieldSettingsBuilder.CreateInteger("chartScale", 5);
    private static readonly FieldSettingsBool FieldShowTotalQuantities = FieldSettingsBuilder.CreateBool("showTotalQuantities", true);

    /// <summary>
    /// Runs once, before the type is first used, so the section type is registered before any
    /// instance exists.
    /// </summary>
    static TradesSettings()
    {
        RegisterSectionType<TradesSettings>(SectionTypeName);
    }

    public TradesSettings()
    {
        SectionType = SectionTypeName;
    }

    public bool UseSegregation
    {
        get => GetValue(FieldUseSegregation);
        set => SetValue(FieldUseSegregation, value);
    }

    public decimal SmallItemValue
    {
        get => GetValue(FieldSmallItemValue);
        set => SetValue(FieldSmallItemValue, value);
    }

    public decimal MiddleItemValue
    {
        get => GetValue(FieldMiddleItemValue);
        set => SetValue(FieldMiddleItemValue, value);
    }

    public decimal LargeItemValue
    {
        get => GetValue(FieldLargeItemValue);
        set => SetValue(FieldLargeItemValue, value);
    }

    public float SmallRadius
    {
        get => GetValue(FieldSmallRadius);
        set => SetValue(FieldSmallRadius, value);
    }

    public float MiddleRadius
    {
        get => GetValue(FieldMiddleRadius);
        set => SetValue(FieldMiddleRadius, value);
    }

    public float LargeRadius
    {
        get => GetValue(FieldLargeRadius);
        set => SetValue(FieldLargeRadius, value);
    }

    public int DecimalPlaces
    {
        get => GetValue(FieldDecimalPlaces);
        set => SetValue(FieldDecimalPlaces, value);
    }

    public bool ShowConnectorLine
    {
        get => GetValue(FieldShowConnectorLine);
        set => SetValue(FieldShowConnectorLine, value);
    }

    public bool ShowAgregateQuantities
    {
        get => GetValue(FieldShowAgregateQuantities);
        set => SetValue(FieldShowAgregateQuantities, value);
    }

    public bool ShowCumulativeVolumeIndicator
    {
        get => GetValue(FieldShowCumulativeVolumeIndicator);
        set => SetValue(FieldShowCumulativeVolumeIndicator, value);
    }

    public int CumulativeVolumePercent
    {
        get => GetValue(FieldCumulativeVolumePercent);
        set => SetValue(FieldCumulativeVolumePercent, value);
    }

    public bool EnableSpreadChart
    {
        get => GetValue(FieldEnableSpreadChart);
        set => SetValue(FieldEnableSpreadChart, value);
    }

    public int ChartScale
    {
        get => GetValue(FieldChartScale);
        set => SetValue(FieldChartScale, value);
    }

    public bool ShowTotalQuantities
    {
        get => GetValue(FieldShowTotalQuantities);
        set => SetValue(FieldShowTotalQuantities, value);
    }

    /// <summary>
    /// Example with thresholds 10, 100 and 1000: a quantity of 10 gives 1, 50 gives SmallRadius,
    /// 100 gives MiddleRadius, and 1000 gives LargeRadius. Each bucket returns the radius named one
    /// size down, and the smallest bucket gets 1. With all thresholds at zero, every quantity gets
    /// LargeRadius.
    /// </summary>
    public double GetRadius(decimal quantity)
    {
        // This test is inclusive (<=), while the middle and large tests are strict (<).
        if (SmallItemValue > 0 && quantity <= SmallItemValue)
        {
            return 1;
        }

        if (MiddleItemValue > 0 && quantity < MiddleItemValue)
        {
            return SmallRadius;
        }

        if (LargeItemValue > 0 && quantity < LargeItemValue)
        {
            return MiddleRadius;
        }

        return LargeRadius;
    }
}
