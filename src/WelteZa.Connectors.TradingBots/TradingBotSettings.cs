/*
 * Base for all bot settings: it owns the strategy id, instrument, file name and statistics, and
 * saves or loads the settings as one JSON object. SaveFile serializes into a reused buffer by
 * calling the overridable Write. LoadFile hands the parsed reader to the overridable Read, then
 * coerces values and loads the statistics. A new bot gets its file name from SetInstrumentKey,
 * while a loaded bot keeps the name it was read from.
 */
using System.Buffers;
using System.Text.Json;
using WelteZa.Common;
using WelteZa.Connectors.Common;
using WelteZa.UI.Kit;

namespace WelteZa.Connectors.TradingBots;

internal abstract class TradingBotSettings
{
	private readonly Utf8JsonWriter writer;

	private string? fileName;

	private string strategyId = null!;

	private IInstrumentKey? instrumentKey;

	private readonly TradingBotStatistic statistic = new();

	internal abstract TradingBotType BotType { get; }

	protected TradingBotSettings()
	{
		// BotType is called on the derived type here. Because the id starts with the type, the
		// file name holds ".SGB" or ".IGB", which TradingBotsManager uses to pick the class on
		// load.
		strategyId = BotType + IdGenerator.GetNextString();
		writer = new Utf8JsonWriter(buffer);
	}

	internal abstract ITradingBotService GetService();

	internal abstract IDisposable GetViewModel();

	internal abstract TradingBotSettings Clone();

	internal string? FileName => fileName;
	
	internal string? StrategyId => strategyId;

	internal IInstrumentKey? InstrumentKey => instrumentKey;

	internal int DisplayIndex { get; set; }

	internal string? Name { get; set; }

	internal decimal Commission { get; set; }

	internal decimal HighestStopPrice { get; set; }

	internal decimal LowestStopPrice { get; set; }

	internal TradingBotStatistic Statistic => statistic;

	private readonly ArrayBufferWriter<byte> buffer = new(1024);

	internal bool LoadFile(string fileName)
	{
		try
		{
			if (File.Exists(fileName))
			{
				// Kept even if parsing then fails.
				this.fileName = fileName;

				var bytes = File.ReadAllBytes(fileName);
				var span = new ReadOnlySpan<byte>(bytes, 0, bytes.Length);
				var reader = new Utf8JsonReader(span);

				Read(ref reader);
				// Coercion and statistics need the instrument key and strategy id read above; a
				// file without an instrument throws here and the load returns false.
				CoerceSettings();
				statistic.FileLoad(this);

				return true;
			}
		}
		catch (Exception)
		{
		}

		return false;
	}

	internal void SaveFile()
	{
		// Buffer and writer are reused, so both are cleared before each save; File.Create
		// overwrites the old file.
		buffer.Clear();
		writer.Reset();
		writer.WriteStartObject();
		Write(writer);
		writer.WriteEndObject();
		writer.Flush();

		using var fileStream = File.Create(fileName!);
		fileStream.Write(buffer.WrittenSpan);
		fileStream.Flush();
	}

	internal void DeleteFile()
	{
		statistic.FileDelete();

		if (File.Exists(fileName))
		{
			File.Delete(fileName);
		}
	}

	protected void SetInstrumentKey(IInstrumentKey key)
	{
		instrumentKey = key;
		fileName = Path.Combine(TradingBotsManager.WorkingDir, $"{instrumentKey.Symbol}.{strategyId}.json");
		// The statistics file is named after the same strategy id, so a new bot's statistics are saved too.
		statistic.FileLoad(this);
		// For example, platform P, exchange Spot and symbol ABC give "P-S ABC".
		Name = $"{key.MarketKey.Platform}-{key.MarketKey.Exchange.ToString()[0]} {key.Symbol}";
		CoerceSettings();
	}

	protected virtual void Read(ref Utf8JsonReader reader)
	{
		// Handles one property per call; the reader must be on its name, and unknown names throw.
		if (reader.TokenType == JsonTokenType.PropertyName)
		{
			var name = reader.GetString();
			switch (name)
			{
				case "strategyId":
				{
					reader.Read(); // PropertyValue
					strategyId = reader.GetString()!;
					break;
				}

				case "displayIndex":
				{
					reader.Read(); // PropertyValue
					DisplayIndex = reader.GetInt32();
					break;
				}

				case "name":
				{
					reader.Read(); // PropertyValue
					Name = reader.GetString();
					break;
				}

				case "instrument":
				{
					reader.Read(); // PropertyValue
					instrumentKey = reader.GetInstrumentKey()!;
					break;
				}

				case "commission":
				{
					reader.Read(); // PropertyValue
					Commission = reader.GetDecimalFromString();
					break;
				}

				// The JSON names highestPrice and lowestPrice map to the stop price properties.
				case "highestPrice":
				{
					reader.Read(); // PropertyValue
					HighestStopPrice = reader.GetDecimalFromString();
					break;
				}
				case "lowestPrice":
				{
					reader.Read(); // PropertyValue
					LowestStopPrice = reader.GetDecimalFromString();
					break;
				}

				default:
					throw new JsonException($"[{GetType().Name}] Read unknown token -> '{name}'");
			}
		}
		else
			throw new JsonException("Read failed");
	}

	protected virtual void Write(Utf8JsonWriter writer)
	{
		writer.WriteString("strategyId", strategyId);
		writer.WriteNumber("displayIndex", DisplayIndex);
		writer.WriteString("name", Name);
		writer.WriteInstrumentKey("instrument", instrumentKey);
		writer.WriteNumberString("commission", Commission);
		writer.WriteNumberString("highestPrice", HighestStopPrice);
		writer.WriteNumberString("lowestPrice", LowestStopPrice);
	}

	private void CoerceSettings()
	{
		var _ = InstrumentKey!.GetCommissionRate();

		var security = InstrumentKey!.GetSecurity();
		// A zero lowest stop price is replaced by the security's minimum price.
		if (LowestStopPrice == decimal.Zero)
			LowestStopPrice = security.Price.Minimum;
	}
}
