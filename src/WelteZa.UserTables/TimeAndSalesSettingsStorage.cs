/*
 * Loads time-and-sales settings from one named JSON file. The file service is set first so that
 * Load has a source, and then the settings object is fetched from what was loaded, or created if
 * none exists.
 */
using WelteZa.Common.Services;
using WelteZa.Common.Settings;

namespace WelteZa.UserTables;

internal class TimeAndSalesSettingsStorage : CommonSettings
{
    private const string FileName = "elralin.WelteZa.TimeAndSalesSettings.json";

    public TimeAndSalesSettingsStorage()
    {
        SetFileService(FileServiceManager.Default.GetFileService(FileName));
        Load();
        TimeAndSalesSettings = GetOrCreate<Tables.TimeAndSales.TimeAndSalesSettings>();
    }

    public Tables.TimeAndSales.TimeAndSalesSettings TimeAndSalesSettings { get; }
}
