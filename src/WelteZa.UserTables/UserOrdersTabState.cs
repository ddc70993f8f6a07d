/*
 * Holds the saved state of an orders tab: the table tab state plus a flag for showing only active
 * orders, registered once under its own section name.
 */
using System.Reflection;

using WelteZa.Common.Settings;
using WelteZa.Core;

namespace WelteZa.UserTables;

[Obfuscation(ApplyToMembers = true)]
internal class UserOrdersTabState : TableTabState
{
    private const string SectionTypeName = "UserOrdersTabState";

    private static readonly FieldSettingsBool FieldIsOnlyActive = FieldSettingsBuilder.CreateBool("isOnlyActive", false);

    static UserOrdersTabState()
    {
        RegisterSectionType<UserOrdersTabState>(SectionTypeName);
    }

    public UserOrdersTabState()
    {
        // This must equal the name registered in the static constructor, or the section is not
        // matched back to this class.
        SectionType = SectionTypeName;
        TabType = UserOrdersTabViewModel.TabType;
    }

    public bool IsOnlyActive
        {
            get => GetValue(FieldIsOnlyActive);
            set => SetValue(FieldIsOnlyActive, value);
        }
}
