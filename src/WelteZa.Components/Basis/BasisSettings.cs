/*
 * Stores the basis of a panel as a settings section holding a cluster basis type and a decimal
 * value, read and written through static field descriptors.
 */
using WelteZa.Common.Settings;
using WelteZa.Processing.Clusters;

namespace WelteZa.Components.Basis;

/// <summary>
/// The saved basis of a panel; one minute by default.
/// </summary>
public class BasisSettings : CommonSettings
{
    private const string SectionTypeName = nameof(BasisSettings);

    private static readonly FieldSettingsEnum<ClusterBasis> FieldType = FieldSettingsBuilder.CreateEnum("type", ClusterBasis.Time);
    private static readonly FieldSettingsDecimal FieldValue = FieldSettingsBuilder.CreateDecimal("value", 60);

    /// <summary>
    /// Registers the section type name once per type; each instance stamps the same name into
    /// SectionType.
    /// </summary>
    static BasisSettings() => RegisterSectionType<BasisSettings>(SectionTypeName);

    public BasisSettings() => SectionType = SectionTypeName;

    public ClusterBasis Type
    {
        get => GetValue(FieldType);
        set => SetValue(FieldType, value);
    }

    public decimal Value
    {
        get => GetValue(FieldValue);
        set => SetValue(FieldValue, value);
    }
}
