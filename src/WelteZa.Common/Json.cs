using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace WelteZa.Common
{
    public static class Utf8JsonReaderExtensions
    {
        /// <summary>
        /// Reads the current value as a decimal, written either as a string or as a number.
        /// </summary>
        public static decimal GetDecimalFromString(this ref Utf8JsonReader reader)
            => reader.TokenType == JsonTokenType.String
                ? decimal.Parse(reader.GetString()!, NumberStyles.Float, CultureInfo.InvariantCulture)
                : reader.GetDecimal();
    }

    public static class Utf8JsonWriterExtensions
    {
        /// <summary>
        /// Writes a decimal as a string, so no reader loses its precision.
        /// </summary>
        public static void WriteNumberString(this Utf8JsonWriter writer, string propertyName, decimal value)
            => writer.WriteString(propertyName, value.ToString(CultureInfo.InvariantCulture));
    }

    public static class JsonSerializerOptionsExtensions
    {
        /// <summary>
        /// Drops the converters, so only those added afterwards apply.
        /// </summary>
        public static JsonSerializerOptions Reset(this JsonSerializerOptions options)
        {
            options.Converters.Clear();
            return options;
        }

        public static JsonSerializerOptions WithNumberHandling(this JsonSerializerOptions options, JsonNumberHandling handling)
        {
            options.NumberHandling = handling;
            return options;
        }

        public static JsonSerializerOptions With(this JsonSerializerOptions options, JsonConverter converter)
        {
            options.Converters.Add(converter);
            return options;
        }
    }
}
