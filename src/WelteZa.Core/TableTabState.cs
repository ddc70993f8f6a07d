/*
 * Saves a table tab's grid column layout as one string, next to the tab type kept by the base
 * class. The static constructor registers the section type name once, and every constructor stamps
 * that name on SectionType. The tabType constructor chains to the parameterless one, so it gets
 * the name too.
 */
using System.Reflection;

using WelteZa.Common.Settings;

namespace WelteZa.Core
{
    /// <summary>
    /// Saved state of a table tab: its tab type and the grid's column layout.
    /// </summary>
    [Obfuscation(ApplyToMembers = true)]
    public class TableTabState : TabState
    {
        private const string SectionTypeName = nameof(TableTabState);

        private static readonly FieldSettingsString FieldDataGridState = FieldSettingsBuilder.CreateString("dataGridState", string.Empty);

        static TableTabState()
        {
            RegisterSectionType<TableTabState>(SectionTypeName);
        }

        public TableTabState()
        {
            SectionType = SectionTypeName;
        }

        public TableTabState(string tabType) : this()
        {
            TabType = tabType;
        }

        public string DataGridState
        {
            get => GetValue(FieldDataGridState);
            set => SetValue(FieldDataGridState, value);
        }
    }
}
