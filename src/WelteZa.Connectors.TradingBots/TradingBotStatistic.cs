/*
 * Accumulates per-bot totals from executed orders and stores them in a JSON file next to the bot's
 * settings, named from the symbol, strategy id and ".stat.json". FileLoad rebinds the file and
 * reloads the totals. Update and SetTime change them and mark the update timer, and Changed
 * registers a callback with that timer. FileSave writes through a reused buffer, and only after
 * FileLoad has found an instrument key.
 */
using WelteZa.Connectors.Common;
using System.Buffers;
using System.Text.Json;
using WelteZa.UI.Kit;
using WelteZa.Common;
using System;

namespace WelteZa.Connectors.TradingBots;

internal class TradingBotStatistic
{
	internal const string FileSuffix = ".stat";

	private readonly Utf8JsonWriter writer;

	private readonly ExUpdateTimer updater = new(250);

	private string? fileName;

	/// <summary>
	/// long.MinValue means no recorded start, as Reset restores it; SetTime stores Unix
	/// milliseconds in UTC.
	/// </summary>
	private long lastStartTime = long.MinValue;

	private decimal totalVolume;

	private decimal totalPnl;

	private decimal botPosition;

	private decimal commission;

	private decimal turnover;

	private int dealsCount;

	private readonly ArrayBufferWriter<byte> buffer = new(1024);

	public TradingBotStatistic()
	{
		writer = new(buffer);
	}

	internal long LastStartTime => lastStartTime;

	internal decimal TotalVolume => totalVolume;

	internal decimal TotalPnl => totalPnl;

	internal decimal BotPosition => botPosition;

	internal decimal Commission => commission;

	internal decimal Turnover => turnover;

	internal int DealsCount => dealsCount;

	internal void FileLoad(TradingBotSettings settings)
	{
		var key = settings.InstrumentKey;

		// Cleared first, so settings without an instrument key end with no file and zero totals,
		// and FileSave then does nothing.
		fileName = null;
		Reset();

		if (key is not null)
		{
			fileName = Path.Combine(TradingBotsManager.WorkingDir, $"{key.Symbol}.{settings.StrategyId}{FileSuffix}.json");

			try
			{
				if (File.Exists(fileName))
				{
					var bytes = File.ReadAllBytes(fileName);
					var span = new ReadOnlySpan<byte>(bytes, 0, bytes.Length);
					var reader = new Utf8JsonReader(span);
					Read(ref reader);
				}
			}
			catch (Exception)
			{
				// A partly read file leaves no partial totals.
				Reset();
			}
		}
	}

	internal void FileSave()
	{
		if (fileName is not null)
		{
			Write();

			using var stream = File.Create(fileName);
			stream.Write(buffer.WrittenSpan);
		}
	}

	internal void FileDelete()
	{
		if (fileName is not null && File.Exists(fileName))
		{
			File.Delete(fileName);
		}
	}

	internal void SetTime()
	{
		lastStartTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		updater.SetUpdated();
	}

	internal void Update(IUserOrder order)
	{
		var qty = order.Quantity;

		// For example, a buy of 2 at 100 followed by a sell of 2 at 110 gives volume 4, position
		// 0, turnover 420 and 2 deals.
		totalVolume += qty;
		totalPnl += order.Pnl;
		botPosition += order.Side == OrderSide.Buy ? qty : -qty;
		commission += order.Commission;
		turnover += qty * order.Price;
		dealsCount += 1;
		updater.SetUpdated();
	}

	internal void Changed(Action callback)
	{
		callback();
		// The callback runs once now and is then handed to the timer.
		updater.SetOnTimer(callback);
	}

	internal void Reset()
	{
		lastStartTime = long.MinValue;
		totalVolume = default;
		totalPnl = default;
		botPosition = default;
		commission = default;
		turnover = default;
		dealsCount = default;
	}

	private void Read(ref Utf8JsonReader reader)
	{
		while (reader.Read())
		{
			if (reader.TokenType == JsonTokenType.PropertyName)
			{
				var name = reader.GetString();
				// The value is read before the switch, so the default case skips just this value,
				// including any nested object or array.
				reader.Read(); //value
				switch (name)
				{
					case "lastStartTime":
						lastStartTime = reader.GetInt64();
						break;
					case "totalVolume":
						totalVolume = reader.GetDecimalFromString();
						break;
					case "totalPnl":
						totalPnl = reader.GetDecimalFromString();
						break;
					case "botPosition":
						botPosition = reader.GetDecimalFromString();
						break;
					case "commission":
						commission = reader.GetDecimalFromString();
						break;
					case "turnover":
						turnover = reader.GetDecimalFromString();
						break;
					case "dealsCount":
						dealsCount = reader.GetInt32();
						break;

					default:
						// Unknown names are tolerated here, unlike in the settings reader.
						reader.Skip();
						break;
				}
			}
			else if (reader.TokenType == JsonTokenType.EndObject)
			{
				return;
			}
		}

		// A file cut off before EndObject throws; FileLoad then resets the totals.
		throw new JsonException("Unexpected end of json");
	}

	private void Write()
	{
		// Clearing the buffer and resetting the writer keeps old output out of this save.
		buffer.Clear();
		writer.Reset();
		writer.WriteStartObject();

		writer.WriteNumber("lastStartTime", lastStartTime);
		writer.WriteNumberString("totalVolume", totalVolume);
		writer.WriteNumberString("totalPnl", totalPnl);
		writer.WriteNumberString("botPosition", botPosition);
		writer.WriteNumberString("commission", commission);
		writer.WriteNumberString("turnover", turnover);
		writer.WriteNumber("dealsCount", dealsCount);

		writer.WriteEndObject();

		writer.Flush();
	}
}
