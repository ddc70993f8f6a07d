using System.Reflection;

using WelteZa.Common.Settings;

namespace WelteZa.Tables.TimeAndSales
{
    /// <summary>
    /// Settings shared by every time and sales table: how many trades a table keeps.
    /// </summary>
    [Obfuscation(ApplyToMembers = true)]
    public class TimeAndSalesSettings : CommonSettings
    {
        private const string SectionTypeName = nameof(TimeAndSalesSettings);

        private static readonly FieldSettingsInteger FieldMaxCount = FieldSettingsBuilder.CreateInteger("maxCount", 1000);

        static TimeAndSalesSettings()
        {
            RegisterSectionType<TimeAndSalesSettings>(SectionTypeName);
        }

        public TimeAndSalesSettings()
        {
            SectionType = SectionTypeName;
        }

        public int MaxCount
        {
            get => GetValue(FieldMaxCount);
            set => SetValue(FieldMaxCount, value);
        }
    }
}
