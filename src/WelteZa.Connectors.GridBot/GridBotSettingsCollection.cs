/*
 * Keeps the bots' settings in a static in-memory list backed by one JSON file per bot in a working
 * directory. GetItems must run first: its lazy Load resolves the directory that Save, Delete and
 * the file names rely on, creates the directory if missing, and otherwise reads every file there
 * into the list. Save and Delete then change the list and the disk together.
 */
#nullable enable annotations

using System.IO;
using WelteZa.Common;

namespace WelteZa.Connectors.GridBot;

internal static class GridBotSettingsCollection
{
    private static readonly List<GridBotSettings> Items = new();

    private static bool loaded;

    private static string workingDir = null!;

    internal static GridBotSettings[] GetItems()
    {
        // Load sets loaded before doing any work, so it runs at most once per process, even when
        // the directory was missing or a read throws.
        if (!loaded) Load();
        // A copy is returned, so callers cannot add to or remove from the cached list.
        return Items.ToArray();
    }

    /// <summary>
    /// Only allocates an Id; the item joins the list when it is first saved.
    /// </summary>
    internal static GridBotSettings Create() => new()
    {
        Id = IdGenerator.GetNext(),
    };

    internal static void Save(GridBotSettings item)
    {
        // Membership is by reference, since GridBotSettings does not override Equals.
        if (!Items.Contains(item))
        {
            Items.Add(item);
        }

        var json = GridBotSettingsConverter.ToJson(item);

        // A changed instrument symbol gives a new name, so the bot's file under the old one goes.
        foreach (var path in Directory.GetFiles(workingDir, $"*.{item.Id}.json")) File.Delete(path);

        // Example: bot 42 moved from symbol A to symbol B has A.42.json deleted above and
        // B.42.json written here.
        File.WriteAllText(GetFileName(item), json);
    }

    internal static void Delete(GridBotSettings item)
    {
        Items.Remove(item);

        var path = GetFileName(item);

        if (File.Exists(path)) File.Delete(path);
    }

    private static void Load()
    {
        loaded = true;

        workingDir ??= WelteZa.Common.Services.FileServiceManager.Default.GetFilePath("elralin.Bots");

        if (!Directory.Exists(workingDir))
        {
            Directory.CreateDirectory(workingDir);
            return;
        }

        if (Items.Count == 0)
        {
            // Every file in the directory is parsed, whatever its name; a read or parse error
            // propagates out of GetItems.
            var files = Directory.GetFiles(workingDir);

            foreach (var path in files)
            {
                var bytes = File.ReadAllBytes(path);
                var item = GridBotSettingsConverter.FromBytes(bytes);
                Items.Add(item);
            }
        }
    }

    private static string GetFileName(GridBotSettings item)
    {
        var fileName = $"{item.InstrumentKey.Symbol}.{item.Id}.json";
        return Path.Combine(workingDir, fileName);
    }
}
