/*
 * Holds the saved state of a balances tab: the table tab state plus a flag for showing only
 * positive balances, filed under a section name that is registered once for the type.
 */
using System.Reflection;

using WelteZa.Common.Settings;
using WelteZa.Core;

namespace WelteZa.UserTables;

[Obfuscation(ApplyToMembers = true)]
internal class UserBalancesTabState : TableTabState
{
    private const string SectionTypeName = "UserBalancesTabState";

    private static readonly FieldSettingsBool FieldIsShowOnlyPositive = FieldSettingsBuilder.CreateBool("isShowOnlyPositive", false);

    static UserBalancesTabState()
    {
        RegisterSectionType<UserBalancesTabState>(SectionTypeName);
    }

    public UserBalancesTabState()
    {
        // TabType ties this state to the balances view model's constant, and SectionType repeats
        // the registered name.
        SectionType = SectionTypeName;
        TabType = UserBalancesTabViewModel.TabType;
    }

    public bool IsShowOnlyPositive
    {
        get => GetValue(FieldIsShowOnlyPositive);
        set => SetValue(FieldIsShowOnlyPositive, value);
    }
}
