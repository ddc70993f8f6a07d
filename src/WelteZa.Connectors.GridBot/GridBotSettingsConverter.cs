/*
 * Serializes GridBotSettings to and from a flat JSON object with fixed lower-camel property names.
 * FromBytes and ToJson go through a shared options instance that registers this converter, which
 * is how the collection reads each bot file and writes it back. Read fills a fresh instance field
 * by field and returns at the closing brace. Write emits every field in a fixed order, with
 * decimals as strings.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using WelteZa.Connectors.Common;
using WelteZa.Common;
using JsonConverter = System.Text.Json.Serialization.JsonConverter;
using Utf8JsonReaderExtensions = WelteZa.Common.Utf8JsonReaderExtensions;

namespace WelteZa.Connectors.GridBot;

/// <summary>
/// Json converter for class <see cref="GridBotSettings"/>.
/// </summary>
internal class GridBotSettingsConverter : JsonConverter<GridBotSettings>
{
    /// <returns>
    /// The converted value.
    /// </returns>
    public override GridBotSettings Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // The reader must already sit on the object's opening token; anything else, such as a
        // top-level array, is rejected.
        if (reader.TokenType != JsonTokenType.StartObject)
        {
            throw new JsonException("Read failed");
        }

        var result = new GridBotSettings();

        while (reader.Read())
        {
            // propName
            if (reader.TokenType == JsonTokenType.PropertyName)
            {
                var propertyName = reader.GetString()!;

                // Moves onto the value token, which each case then consumes.
                reader.Read();

                switch (propertyName)
                {
                    // Id can be set only once, so a file with two nonzero "id" entries throws
                    // NotSupportedException from the setter.
                    case "id": result.Id = reader.GetInt64(); continue;
                    case "displayIndex": result.DisplayIndex = reader.GetInt32(); continue;
                    case "name": result.Name = reader.GetString()!; continue;
                    case "instrument": result.InstrumentKey = reader.GetInstrumentKey(); continue;
                    case "initPriceIsMarket": result.InitPriceIsMarket = reader.GetBoolean(); continue;
                    case "initPrice": result.InitPrice = Utf8JsonReaderExtensions.GetDecimalFromString(ref reader); continue;
                    case "initQuantity": result.InitQuantity = Utf8JsonReaderExtensions.GetDecimalFromString(ref reader); continue;
                    // Written as an int but read with GetByte, which throws FormatException for
                    // values outside 0 to 255.
                    case "initOrderSide": result.InitOrderSide = (OrderSide)reader.GetByte(); continue;
                    case "commission": result.Commission = Utf8JsonReaderExtensions.GetDecimalFromString(ref reader); continue;
                    case "gridQuantity": result.GridQuantity = Utf8JsonReaderExtensions.GetDecimalFromString(ref reader); continue;
                    case "gridStep": result.GridStep = Utf8JsonReaderExtensions.GetDecimalFromString(ref reader); continue;
                    // The JSON names "highestPrice" and "lowestPrice" differ from the property
                    // names; renaming them on either side would leave existing files' stop prices
                    // at zero, because unknown names are skipped.
                    case "highestPrice": result.HighestStopPrice = Utf8JsonReaderExtensions.GetDecimalFromString(ref reader); continue;
                    case "lowestPrice": result.LowestStopPrice = Utf8JsonReaderExtensions.GetDecimalFromString(ref reader); continue;
                    // Unknown properties and their values, nested objects or arrays included, are
                    // skipped. Properties absent from the file keep the class defaults, such as
                    // Buy for InitOrderSide and zero for the decimals.
                    default: reader.Skip(); continue;
                }
            }

            if (reader.TokenType == JsonTokenType.EndObject)
            {
                return result;
            }
        }

        // Reached only when the input ends before the object's closing brace.
        throw new JsonException("Unexpected end of json");
    }

    public override void Write(Utf8JsonWriter writer, GridBotSettings value, JsonSerializerOptions options)
    {
        writer.WriteStartObject();
        writer.WriteNumber("id", value.Id);
        writer.WriteNumber("displayIndex", value.DisplayIndex);
        writer.WriteString("name", value.Name);
        writer.WriteInstrumentKey("instrument", value.InstrumentKey);
        writer.WriteBoolean("initPriceIsMarket", value.InitPriceIsMarket);
        // Decimals go out as JSON strings and are read back with GetDecimalFromString, so the
        // write and read sides must change together.
        writer.WriteNumberString("initPrice", value.InitPrice);
        writer.WriteNumberString("initQuantity", value.InitQuantity);
        writer.WriteNumber("initOrderSide", (int)value.InitOrderSide);
        writer.WriteNumberString("commission", value.Commission);
        writer.WriteNumberString("gridQuantity", value.GridQuantity);
        writer.WriteNumberString("gridStep", value.GridStep);
        writer.WriteNumberString("highestPrice", value.HighestStopPrice);
        writer.WriteNumberString("lowestPrice", value.LowestStopPrice);
        writer.WriteEndObject();
    }

    /// <returns>
    /// Created instance.
    /// </returns>
    internal static GridBotSettings FromBytes(ReadOnlySpan<byte> span) =>
        JsonSerializer.Deserialize<GridBotSettings>(span, JsonOptions)!;

    internal static string ToJson(GridBotSettings value) =>
        JsonSerializer.Serialize(value, JsonOptions);

    /// <summary>
    /// One options instance with this converter registered serves both FromBytes and ToJson.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions().Reset().WithNumberHandling(JsonNumberHandling.AllowReadingFromString).With(new GridBotSettingsConverter());
}
