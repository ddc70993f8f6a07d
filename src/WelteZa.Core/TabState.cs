using System.Reflection;

using WelteZa.Common.Settings;

namespace WelteZa.Core
{
    /// <summary>
    /// Saved state of one tab of the shell; TabType names the tab type that the layout service
    /// creates for it on restore.
    /// </summary>
    [Obfuscation(ApplyToMembers = true)]
    public class TabState : CommonSettings
    {
        private const string SectionTypeName = nameof(TabState);

        private static readonly FieldSettingsString FieldTabType = FieldSettingsBuilder.CreateString("tabType", string.Empty);

        static TabState()
        {
            RegisterSectionType<TabState>(SectionTypeName);
        }

        public TabState()
        {
            SectionType = SectionTypeName;
        }

        public string TabType
        {
            get => GetValue(FieldTabType);
            set => SetValue(FieldTabType, value);
        }
    }
}
