namespace WelteZa.TradingTab;

using System.Reflection;
using WelteZa.Common.Settings;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager;
using WelteZa.Core;

/// <summary>
/// Represents state of trading tab.
/// </summary>
[Obfuscation(ApplyToMembers = true)]
public class TradingTabState : TabState
{
    private const string SectionTypeName = nameof(TradingTabState);

    /// <summary>
    /// The layout is kept as a single string holding the docking tree, defaulting to empty when
    /// none has been saved.
    /// </summary>
    private static readonly FieldSettingsString FieldLayout = FieldSettingsBuilder.CreateString("layout", string.Empty);
    private static readonly FieldInstrumentKey FieldInstrumentKey = new();

    static TradingTabState() => RegisterSectionType<TradingTabState>(SectionTypeName);

    /// <summary>
    /// Initializes a new instance of the <see cref="TradingTabState"/> class.
    /// </summary>
    public TradingTabState()
    {
        SectionType = SectionTypeName;
        // Must match the tab type name TradingTabModule registers with the layout service, or the
        // saved tab cannot be reopened.
        TabType = "TradingTab";
    }

    /// <summary>
    /// Gets or sets current instrument key.
    /// </summary>
    public IInstrumentKey? InstrumentKey
    {
        get => GetValue(FieldInstrumentKey);
        set => SetValue(FieldInstrumentKey, value);
    }

    /// <summary>
    /// Gets or sets settings of docking tree.
    /// </summary>
    public string? Layout
    {
        get => GetValue(FieldLayout);
        set => SetValue(FieldLayout, value);
    }

    /// <summary>
    /// Method add settings.
    /// </summary>
    /// <param name="settings"> Settings.</param>
    public void AddPanelSettings(CommonSettings settings) => AddSection(settings);
}
