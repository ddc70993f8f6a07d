using System.Runtime.CompilerServices;
using WelteZa.Common.Services;

namespace WelteZa.Tests;

/// <summary>
/// Points the program's data folder at a temporary folder before any test runs, and gives each
/// test a folder of its own.
/// </summary>
internal static class TestFolder
{
    [ModuleInitializer]
    internal static void Init()
    {
        FileServiceManager.Default = new FileServiceManager(Create());
    }

    internal static string Create()
    {
        var path = Path.Combine(Path.GetTempPath(), "WelteZa.Tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        return path;
    }
}
