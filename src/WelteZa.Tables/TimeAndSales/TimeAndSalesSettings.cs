/*
 * Has no fields of its own. It registers its section type name in the static constructor and
 * stamps that name on every new instance's SectionType.
 */
using System.Reflection;

using WelteZa.Common.Settings;

namespace WelteZa.Tables.TimeAndSales
{
    /// <summary>
    /// Settings shared by every time and sales table.
    /// </summary>
    [Obfuscation(ApplyToMembers = true)]
    public class TimeAndSalesSettings : CommonSettings
    {
        private const string SectionTypeName = nameof(TimeAndSalesSettings);

        static TimeAndSalesSettings()
        {
            RegisterSectionType<TimeAndSalesSettings>(SectionTypeName);
        }

        public TimeAndSalesSettings()
        {
            SectionType = SectionTypeName;
        }
    }
}
