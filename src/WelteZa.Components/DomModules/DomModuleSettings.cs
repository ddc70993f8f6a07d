using WelteZa.Common.Settings;

namespace WelteZa.Components.DomModules;

/// <summary>
/// Settings of a module: values smaller than MinValue are not shown.
/// </summary>
public class DomModuleSettings : CommonSettings
{
    private const string SectionTypeName = nameof(DomModuleSettings);

    private static readonly FieldSettingsDecimal FieldMinValue = FieldSettingsBuilder.CreateDecimal("minValue");

    static DomModuleSettings() => RegisterSectionType<DomModuleSettings>(SectionTypeName);

    public DomModuleSettings() => SectionType = SectionTypeName;

    public decimal MinValue
    {
        get => GetValue(FieldMinValue);
        set => SetValue(FieldMinValue, value);
    }
}
