/*
 * Holds the saved state of a time-and-sales tab: the table tab state plus an instrument key, a
 * minimum quantity and an aggregated-trade flag. Each value is read and written through a static
 * field descriptor that all instances share, and the state is filed under its own section name.
 */
using System.Reflection;

using WelteZa.Common.Settings;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager;
using WelteZa.Core;

namespace WelteZa.UserTables;

[Obfuscation(ApplyToMembers = true)]
internal class TimeAndSalesTabState : TableTabState
{
    private const string SectionTypeName = "TimeAndSalesTabState";

    private static readonly FieldInstrumentKey FieldInstrumentKey = new ();
    private static readonly FieldSettingsDecimal FieldMinQuantity = FieldSettingsBuilder.CreateDecimal("minQuantity", 0);
    private static readonly FieldSettingsBool FieldIsAggTrade = FieldSettingsBuilder.CreateBool("isAggTrade", false);

    /// <summary>
    /// Runs once for the type and ties the section name to this class, so that a saved section with
    /// that name can be matched back to it.
    /// </summary>
    static TimeAndSalesTabState()
    {
        RegisterSectionType<TimeAndSalesTabState>(SectionTypeName);
    }

    public TimeAndSalesTabState()
    {
        // This must stay identical to the name registered in the static constructor.
        SectionType = SectionTypeName;
        TabType = TimeAndSalesTabViewModel.TabType;
    }

    public IInstrumentKey InstrumentKey
    {
        get => GetValue(FieldInstrumentKey);
        set => SetValue(FieldInstrumentKey, value);
    }

    public decimal MinQuantity
    {
        get => GetValue(FieldMinQuantity);
        set => SetValue(FieldMinQuantity, value);
    }

    public bool IsAggTrade
    {
        get => GetValue(FieldIsAggTrade);
        set => SetValue(FieldIsAggTrade, value);
    }
}
