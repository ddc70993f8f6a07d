namespace WelteZa.TradingTab;

using System;
using WelteZa.Common.Settings;

/// <summary>
/// Represents settings of pnl widget.
/// </summary>
[Obsolete]
public class PnlWidgetSettings : CommonSettings
{
    /// <summary>
    /// The section type name is stored with saved settings, so renaming the class keeps the old
    /// name only while this constant is unchanged.
    /// </summary>
    private const string SectionTypeName = nameof(PnlWidgetSettings);

    /// <summary>
    /// The string names are the stored field keys; changing them makes previously saved values fall
    /// back to these defaults.
    /// </summary>
    private static readonly FieldSettingsBool FieldIsVisible = FieldSettingsBuilder.CreateBool("isVisible", true);
    private static readonly FieldSettingsBool FieldIsPinned = FieldSettingsBuilder.CreateBool("isPinned", false);
    private static readonly FieldSettingsDouble FieldPositionTop = FieldSettingsBuilder.CreateDouble("positionTop", 0d);
    private static readonly FieldSettingsDouble FieldPositionLeft = FieldSettingsBuilder.CreateDouble("positionLeft", 0d);

    /// <summary>
    /// Registration runs once per type, before first use, so saved sections of this type can be
    /// recognised when settings are loaded.
    /// </summary>
    static PnlWidgetSettings()
    {
        RegisterSectionType<PnlWidgetSettings>(SectionTypeName);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PnlWidgetSettings"/> class.
    /// </summary>
    public PnlWidgetSettings() => SectionType = SectionTypeName;

    /// <summary>
    /// Gets or sets a value indicating whether widget is visible.
    /// </summary>
    public bool IsVisible
    {
        get => GetValue(FieldIsVisible);
        set => SetValue(FieldIsVisible, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether widget is pinned.
    /// </summary>
    public bool IsPinned
    {
        get => GetValue(FieldIsPinned);
        set => SetValue(FieldIsPinned, value);
    }

    /// <summary>
    /// Gets or sets widget position top.
    /// </summary>
    public double PositionTop
    {
        get => GetValue(FieldPositionTop);
        set => SetValue(FieldPositionTop, value);
    }

    /// <summary>
    /// Gets or sets widget position left.
    /// </summary>
    public double PositionLeft
    {
        get => GetValue(FieldPositionLeft);
        set => SetValue(FieldPositionLeft, value);
    }
}
