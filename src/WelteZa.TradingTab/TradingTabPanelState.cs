namespace WelteZa.TradingTab;

using WelteZa.Common.Settings;

/// <summary>
/// Represents settings of trading tab panel.
/// </summary>
public class TradingTabPanelState : CommonSettings
{
    private const string SectionTypeName = nameof(TradingTabPanelState);

    /// <summary>
    /// Both fields default to an empty string, so a missing value reads back as empty rather than
    /// null.
    /// </summary>
    private static readonly FieldSettingsString FieldPanelType = FieldSettingsBuilder.CreateString("panelType", string.Empty);
    private static readonly FieldSettingsString FieldPanelName = FieldSettingsBuilder.CreateString("panelName", string.Empty);

    /// <summary>
    /// Registers the section type so panel sections saved inside a tab state can be read back as
    /// this class.
    /// </summary>
    static TradingTabPanelState() => RegisterSectionType<TradingTabPanelState>(SectionTypeName);

    /// <summary>
    /// Initializes a new instance of the <see cref="TradingTabPanelState"/> class.
    /// </summary>
    public TradingTabPanelState() => SectionType = SectionTypeName;

    /// <summary>
    /// Gets or sets trading tab panel type string representation.
    /// </summary>
    public string? PanelType
    {
        get => GetValue(FieldPanelType);
        set => SetValue(FieldPanelType, value);
    }

    /// <summary>
    /// Gets or sets trading tab panel name.
    /// </summary>
    public string? PanelName
    {
        get => GetValue(FieldPanelName);
        set => SetValue(FieldPanelName, value);
    }
}
