/*
 * Holds the grid bot's settings and persists them as JSON through the base class. SaveFile writes
 * the shared properties and this class appends its own. On load, this Read loops over the
 * properties and hands any name it does not handle back to the base Read. GetService creates the
 * bot's service once and reuses it, while GetViewModel builds a new editing view model on each
 * call.
 */
using System.Runtime.CompilerServices;
using System.Text.Json;
using WelteZa.Common;
using WelteZa.Connectors.Common;

namespace WelteZa.Connectors.TradingBots;

internal sealed class GridBotSettings : TradingBotSettings
{
	/// <summary>
	/// Created by the first GetService call and shared by every later caller.
	/// </summary>
	private GridBotService? service;

	internal bool InitPriceIsMarket { get; set; } = true;

	internal OrderSide InitOrderSide { get; set; } = OrderSide.Buy;

	internal bool GridSymmetrical { get; set; } = true;

	internal int GridStepBuy { get; set; } = 25;

	internal int GridStepSell { get; set; } = 25;

	internal bool AlwaysInPosition { get; set; } = true;

	/// <summary>
	/// Used for new bots: SetInstrumentKey derives the file name, default Name and statistics from
	/// the key.
	/// </summary>
	internal GridBotSettings(IInstrumentKey key)
	{
		SetInstrumentKey(key);
	}

	internal GridBotSettings()
	{
		// for json reader
	}

	internal sealed override TradingBotType BotType => TradingBotType.SGB;

	internal decimal InitPrice { get; set; }
	
	internal decimal InitQuantity { get; set; }

	internal decimal GridQuantityBuy { get; set; }

	internal decimal GridQuantitySell { get; set; }

	internal bool UseStopPriceForTpSl { get; set; }

	internal sealed override ITradingBotService GetService()
	{
		return service ??= new GridBotService(this);
	}


	internal sealed override IDisposable GetViewModel()
	{
		return new GridBotSettingsViewModel().SetSettings(this);
	}


	/// <summary>
	/// The copy goes through the key constructor, so it gets a new strategy id, its own file name
	/// and empty statistics. The initializer then replaces the default name with the original name
	/// plus ".copy". DisplayIndex is not copied.
	/// </summary>
	internal sealed override TradingBotSettings Clone()
	{
		return new GridBotSettings(InstrumentKey!)
		{
			Name = Name + ".copy",
			InitPriceIsMarket = InitPriceIsMarket,
			InitPrice = InitPrice,
			InitQuantity = InitQuantity,
			InitOrderSide = InitOrderSide,
			GridSymmetrical = GridSymmetrical,
			Commission = Commission,
			GridQuantityBuy = GridQuantityBuy,
			GridQuantitySell = GridQuantitySell,
			GridStepBuy = GridStepBuy,
			GridStepSell = GridStepSell,
			HighestStopPrice = HighestStopPrice,
			LowestStopPrice = LowestStopPrice,
			UseStopPriceForTpSl = UseStopPriceForTpSl,
			AlwaysInPosition = AlwaysInPosition,
		};
	}

	protected sealed override void Read(ref Utf8JsonReader reader)
	{
		while (reader.Read())
		{
			if (reader.TokenType == JsonTokenType.PropertyName)
			{
				switch (reader.GetString())
				{
					case "alwaysInPosition":
						reader.Read(); // PropertyValue
						AlwaysInPosition = reader.GetBoolean();
						break;

					case "initPriceIsMarket":
						reader.Read(); // PropertyValue
						InitPriceIsMarket = reader.GetBoolean();
						break;
					case "initPrice":
						reader.Read(); // PropertyValue
						InitPrice = reader.GetDecimalFromString();
						break;

					case "initQuantity":
						reader.Read(); // PropertyValue
						InitQuantity = reader.GetDecimalFromString();
						break;

					case "initOrderSide":
						reader.Read(); // PropertyValue
						// Written as an int but read with GetByte, so a stored number outside
						// 0–255 throws and the load fails.
						InitOrderSide = (OrderSide)reader.GetByte();
						break;

					case "gridSymmetrical":
						reader.Read(); // PropertyValue
						GridSymmetrical = reader.GetBoolean();
						break;

					case "gridQuantityBuy":
						reader.Read(); // PropertyValue
						GridQuantityBuy = reader.GetDecimalFromString();
						break;

					case "gridQuantitySell":
						reader.Read(); // PropertyValue
						GridQuantitySell = reader.GetDecimalFromString();
						break;

					case "gridStepBuy":
						reader.Read(); // PropertyValue
						GridStepBuy = reader.GetInt32();
						break;

					case "gridStepSell":
						reader.Read(); // PropertyValue
						GridStepSell = reader.GetInt32();
						break;

					case "useStopPriceForTpSl":
						reader.Read(); // PropertyValue
						UseStopPriceForTpSl = reader.GetBoolean();
						break;

					// Read and dropped: these names are accepted but not stored in the settings.
					case "lastStartTime":
					case "totalPnl":
						reader.Read(); // PropertyValue
						break;

					default:
						// The reader still sits on the property name, which the base Read
						// requires; the base Read throws for names it does not know, failing the
						// whole load.
						base.Read(ref reader);
						break;
				}
			}
			else if (reader.TokenType == JsonTokenType.EndObject)
			{
				return;
			}
		}

		// Tokens ran out before EndObject; LoadFile catches this and returns false.
		throw new JsonException("Unexpected end of json");
	}

	protected sealed override void Write(Utf8JsonWriter writer)
	{
		// Base properties come first; the base SaveFile writes the object braces around this call.
		base.Write(writer);
		writer.WriteBoolean("initPriceIsMarket", InitPriceIsMarket);
		writer.WriteNumberString("initPrice", InitPrice);
		writer.WriteNumberString("initQuantity", InitQuantity);
		writer.WriteNumber("initOrderSide", (int)InitOrderSide);
		writer.WriteBoolean("gridSymmetrical", GridSymmetrical);
		writer.WriteNumberString("gridQuantityBuy", GridQuantityBuy);
		writer.WriteNumberString("gridQuantitySell", GridQuantitySell);
		writer.WriteNumber("gridStepBuy", GridStepBuy);
		writer.WriteNumber("gridStepSell", GridStepSell);
		writer.WriteBoolean("useStopPriceForTpSl", UseStopPriceForTpSl);
		writer.WriteBoolean("alwaysInPosition", AlwaysInPosition);
	}
}
