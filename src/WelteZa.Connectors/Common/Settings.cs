/*
 * Keeps the stored connection settings and the JSON field types that save instrument keys.
 * ConnectorSettings ties each property to a static field descriptor that has a JSON name and a
 * default, and reads and writes it through the base GetValue and SetValue.
 * ConnectorSettingsStorage is the outer section and makes sure the connection section type is
 * registered along with it. Instrument keys, single or in arrays, are saved as their ToString text
 * and read back with InstrumentKey.Parse. Two extension methods do the same for Utf8JsonReader and
 * Utf8JsonWriter.
 */
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using WelteZa.Common.Settings;

namespace WelteZa.Connectors.Common
{
	public interface IConnectorSettings
	{
		IConnectionKey ConnectionKey { get; }
		string ConnectionName { get; }
		string ApiKey { get; }
		string ApiSecret { get; }
	}

	/// <summary>
	/// One stored connection.
	/// </summary>
	public class ConnectorSettings : CommonSettings, IConnectorSettings
	{
		private const string SectionTypeName = nameof(ConnectorSettings);
		private static readonly FieldSettingsString FieldConnectionKey = FieldSettingsBuilder.CreateString("connectionKey", string.Empty);
		private static readonly FieldSettingsString FieldConnectionName = FieldSettingsBuilder.CreateString("connectionName", string.Empty);
		private static readonly FieldSettingsString FieldApiKey = FieldSettingsBuilder.CreateString("apiKey", string.Empty);
		private static readonly FieldSettingsString FieldApiSecret = FieldSettingsBuilder.CreateString("apiSecret", string.Empty);

		static ConnectorSettings()
		{
			RegisterSectionType<ConnectorSettings>(SectionTypeName);
		}

		public ConnectorSettings()
		{
			SectionType = SectionTypeName;
		}

		public IConnectionKey ConnectionKey
		{
			// Only the key's Id is written, and every read builds a new ConnectionKey from that
			// stored text.
			get => new ConnectionKey(GetValue(FieldConnectionKey));
			set => SetValue(FieldConnectionKey, value.Id);
		}

		public string ConnectionName
		{
			get => GetValue(FieldConnectionName);
			set => SetValue(FieldConnectionName, value);
		}

		public string ApiKey
		{
			get => GetValue(FieldApiKey);
			set => SetValue(FieldApiKey, value);
		}

		public string ApiSecret
		{
			get => GetValue(FieldApiSecret);
			set => SetValue(FieldApiSecret, value);
		}
	}

	/// <summary>
	/// The stored connections, one ConnectorSettings section each.
	/// </summary>
	public class ConnectorSettingsStorage : CommonSettings
	{
		private const string SectionTypeName = nameof(ConnectorSettingsStorage);

		static ConnectorSettingsStorage()
		{
			RegisterSectionType<ConnectorSettingsStorage>(SectionTypeName);
			// Using only ConnectorSettingsStorage would not run the static constructor of
			// ConnectorSettings, so it is run here. That registers the connection section type too
			// before any storage is used.
			RuntimeHelpers.RunClassConstructor(typeof(ConnectorSettings).TypeHandle);
		}

		public ConnectorSettingsStorage()
		{
			SectionType = SectionTypeName;
		}
	}

	/// <summary>
	/// An instrument key stored as its text form.
	/// </summary>
	public class FieldInstrumentKey : FieldSettings<IInstrumentKey>
	{
		public FieldInstrumentKey(string name = "instrumentKey") : base(name, null!)
		{
		}

		/// <summary>
		/// A missing node reads as null, which is also the field's default; otherwise the node must
		/// hold a string that InstrumentKey.Parse accepts.
		/// </summary>
		public override IInstrumentKey Read(JsonNode? node) => node == null ? null! : InstrumentKey.Parse(node.GetValue<string>());

		public override JsonNode? Write(IInstrumentKey value) => value == null ? null : JsonValue.Create(value.ToString());
	}

	public class FieldInstrumentKeyArray : FieldSettings<IInstrumentKey[]>
	{
		public FieldInstrumentKeyArray(string name = "instruments") : base(name, Array.Empty<IInstrumentKey>())
		{
		}

		/// <summary>
		/// Anything that is not a JSON array, a null node included, reads as an empty array; each
		/// element is read as a string and parsed, keeping its order.
		/// </summary>
		public override IInstrumentKey[] Read(JsonNode? node)
			=> node is JsonArray array ? array.Select(x => (IInstrumentKey)InstrumentKey.Parse(x!.GetValue<string>())).ToArray() : Array.Empty<IInstrumentKey>();

		public override JsonNode? Write(IInstrumentKey[] value) => new JsonArray(value.Select(x => (JsonNode?)JsonValue.Create(x.ToString())).ToArray());

		/// <summary>
		/// Equal when both are the same reference, or both are non-null with equal elements in the
		/// same order by the keys' own Equals; a null array against a non-null one is unequal.
		/// </summary>
		public override bool AreEqual(IInstrumentKey[] value1, IInstrumentKey[] value2) => value1 == value2 || (value1 != null && value2 != null && value1.SequenceEqual(value2));
	}

	public static class InstrumentKeyJsonExtensions
	{
		/// <summary>
		/// Takes the reader by ref because Utf8JsonReader is a mutable struct; it reads the current
		/// token without advancing, and a JSON null gives a null key.
		/// </summary>
		public static IInstrumentKey? GetInstrumentKey(this ref Utf8JsonReader reader)
		{
			var text = reader.GetString();
			return text == null ? null : InstrumentKey.Parse(text);
		}

		public static void WriteInstrumentKey(this Utf8JsonWriter writer, string propertyName, IInstrumentKey? key)
		{
			if(key == null)
				writer.WriteNull(propertyName);
			else
				writer.WriteString(propertyName, key.ToString());
		}
	}
}
