/*
 * Stores an order book panel's multiplicator as a registered settings section with one integer
 * field defaulting to 1.
 */
using WelteZa.Common.Settings;

namespace WelteZa.Components.Multiplicator;

/// <summary>
/// The saved multiplicator of an order book panel.
/// </summary>
public class MultiplicatorSettings : CommonSettings
{
    private const string SectionTypeName = nameof(MultiplicatorSettings);

    /// <summary>
    /// Saved values are found under the key "multiplicator", so renaming it would lose them.
    /// </summary>
    private static readonly FieldSettingsInteger FieldMultiplicator = FieldSettingsBuilder.CreateInteger("multiplicator", 1);

    static MultiplicatorSettings() => RegisterSectionType<MultiplicatorSettings>(SectionTypeName);

    public MultiplicatorSettings() => SectionType = SectionTypeName;

    public int Multiplicator
    {
        get => GetValue(FieldMultiplicator);
        set => SetValue(FieldMultiplicator, value);
    }
}
