/*
 * Keeps the process-wide list of bot settings, loaded from the working directory on the first
 * GetItems call. Save and Remove write or delete the settings' files, and they raise Added or
 * Removed only when the list changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelteZa.Common.Services;
using WelteZa.Logger;

namespace WelteZa.Connectors.TradingBots;

internal static class TradingBotsManager
{
	internal static event Action<TradingBotSettings?>? Added;
	internal static event Action<TradingBotSettings?>? Removed;

	private static readonly ILog Logger = LogFactory.GetLogger(typeof(TradingBotsManager));

	private static readonly Dictionary<string, Func<TradingBotSettings?>> Factories = new()
	{
		{ $".{TradingBotType.SGB}", () => new GridBotSettings() },
		{ $".{TradingBotType.IGB}", () => new IntensityBotSettings() },
	};

	private static readonly List<TradingBotSettings?> Items = new();

	private static bool loaded;

	private static bool cancelOrdersOnStop = true;

	private static bool closePositionOnStop;

	internal static string WorkingDir { get; }

	static TradingBotsManager()
	{
		// Created if missing, so later file calls can assume the directory exists.
		WorkingDir = FileServiceManager.Default.GetFilePath("elralin.TradingBots")!;

		if (!Directory.Exists(WorkingDir))
		{
			Directory.CreateDirectory(WorkingDir);
		}
	}

	internal static bool CancelOrdersOnStop
	{
		get => cancelOrdersOnStop;
		set => cancelOrdersOnStop = value;
	}

	internal static bool ClosePositionOnStop
	{
		get => closePositionOnStop;
		set => closePositionOnStop = value;
	}


	internal static TradingBotSettings?[] GetItems()
	{
		if (!loaded)
		{
			loaded = true;
			Load();
		}

		return Items.ToArray();
	}

	internal static void Save(TradingBotSettings? settings)
	{
		// Intensity bot settings are never written or listed.
		if (settings.BotType == TradingBotType.IGB)
			return;

		settings.SaveFile();

		if (!Items.Contains(settings))
		{
			Items.Add(settings);
			Added?.Invoke(settings);
		}
	}

	internal static void Remove(TradingBotSettings settings)
	{
		settings.DeleteFile();
		if (Items.Remove(settings))
		{
			Removed?.Invoke(settings);
		}
	}

	private static void Load()
	{
		// If Save added an item before the first GetItems, the directory is not scanned.
		if (Items.Count == 0)
		{
			var statFile = TradingBotStatistic.FileSuffix + ".json";

			foreach (var file in Directory.GetFiles(WorkingDir))
			{
				// Statistics files share the directory and are skipped; each other file must match
				// a factory and load without error to be listed.
				if (!file.EndsWith(statFile))
				{
					var settings = CreateInstance(file);
					if (settings?.LoadFile(file) == true)
					{
						Items.Add(settings);
					}
				}
			}
		}
	}

	private static TradingBotSettings? CreateInstance(string file)
	{
		// The first factory key contained in the path wins, so a name such as "ABC.SGB7.json"
		// matches ".SGB". With no match, FirstOrDefault yields a pair whose factory is null.
		var pair = Factories.FirstOrDefault(x => file.Contains(x.Key));
		if (pair.Value is null)
			return null;

		return pair.Value();
	}
}
