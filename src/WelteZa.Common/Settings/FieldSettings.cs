/*
 * Describes each stored settings value as a typed field object that knows its JSON key, its
 * default and how to convert between the value and a JsonNode. The concrete classes cover plain
 * values through JsonValue, enums as names and arrays through the JSON serializer, and
 * FieldSettingsBuilder offers one factory per kind. Settings sections such as BasisSettings keep
 * these fields as static instances and pass them to GetValue and SetValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace WelteZa.Common.Settings
{
    /// <summary>
    /// A typed value of a settings section, stored under its name; the default stands where the
    /// stored data has no value.
    /// </summary>
    public abstract class FieldSettings<T>
    {
        protected FieldSettings(string name, T defaultValue)
        {
            Name = name;
            DefaultValue = defaultValue;
        }

        public string Name { get; }

        public T DefaultValue { get; }

        /// <summary>
        /// When set, a stored value that can't be read gives the default instead of an error.
        /// </summary>
        public bool AutoResume { get; set; }

        public abstract T Read(JsonNode? node);

        public abstract JsonNode? Write(T value);

        /// <summary>
        /// Default equality goes through EqualityComparer; for arrays that would compare references
        /// only, hence the override in FieldSettingsArray.
        /// </summary>
        public virtual bool AreEqual(T value1, T value2) => EqualityComparer<T>.Default.Equals(value1, value2);
    }

    public class FieldSettingsValue<T> : FieldSettings<T>
    {
        public FieldSettingsValue(string name, T defaultValue) : base(name, defaultValue)
        {
        }

        /// <summary>
        /// A null node reads as default(T), e.g. false or 0, not as DefaultValue; a node holding a
        /// JSON value of another kind makes GetValue throw.
        /// </summary>
        public override T Read(JsonNode? node) => node == null ? default! : node.GetValue<T>();

        public override JsonNode? Write(T value) => JsonValue.Create(value);
    }

    public class FieldSettingsBool : FieldSettingsValue<bool>
    {
        public FieldSettingsBool(string name, bool defaultValue) : base(name, defaultValue)
        {
        }
    }

    public class FieldSettingsDecimal : FieldSettingsValue<decimal>
    {
        public FieldSettingsDecimal(string name, decimal defaultValue) : base(name, defaultValue)
        {
        }
    }

    public class FieldSettingsFloat : FieldSettingsValue<float>
    {
        public FieldSettingsFloat(string name, float defaultValue) : base(name, defaultValue)
        {
        }
    }

    public class FieldSettingsDouble : FieldSettingsValue<double>
    {
        public FieldSettingsDouble(string name, double defaultValue) : base(name, defaultValue)
        {
        }
    }

    public class FieldSettingsInteger : FieldSettingsValue<int>
    {
        public FieldSettingsInteger(string name, int defaultValue) : base(name, defaultValue)
        {
        }
    }

    public class FieldSettingsString : FieldSettingsValue<string>
    {
        public FieldSettingsString(string name, string defaultValue) : base(name, defaultValue)
        {
        }
    }

    /// <summary>
    /// Stored by name, so reordering the enum keeps saved values.
    /// </summary>
    public class FieldSettingsEnum<T> : FieldSettings<T> where T : struct, Enum
    {
        public FieldSettingsEnum(string name, T defaultValue) : base(name, defaultValue)
        {
        }

        /// <summary>
        /// A numeric node is converted with Enum.ToObject, so a stored 2 yields the value 2 even if
        /// no member has it; any other node must hold a member name, and Enum.Parse throws on an
        /// unknown one.
        /// </summary>
        public override T Read(JsonNode? node)
            => node?.GetValueKind() == JsonValueKind.Number
                ? (T)Enum.ToObject(typeof(T), node.GetValue<long>())
                : Enum.Parse<T>(node!.GetValue<string>());

        /// <summary>
        /// ToString writes the member name, e.g. ClusterBasis.Time is stored as "Time"; a value
        /// with no named member becomes a digit string such as "5", which Enum.Parse also accepts.
        /// </summary>
        public override JsonNode? Write(T value) => JsonValue.Create(value.ToString());
    }

    public class FieldSettingsArray<T> : FieldSettings<T[]>
    {
        /// <summary>
        /// The string enum converter makes enum elements of an array serialize by name, as
        /// FieldSettingsEnum does for single values.
        /// </summary>
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };

        public FieldSettingsArray(string name, T[] defaultValue) : base(name, defaultValue)
        {
        }

        public override T[] Read(JsonNode? node) => node.Deserialize<T[]>(Options)!;

        public override JsonNode? Write(T[] value) => JsonSerializer.SerializeToNode(value, Options);

        /// <summary>
        /// Arrays match when they are the same instance or both non-null with equal elements in the
        /// same order; null against a non-null array is unequal.
        /// </summary>
        public override bool AreEqual(T[] value1, T[] value2)
            => value1 == value2 || (value1 != null && value2 != null && value1.SequenceEqual(value2));
    }

    public static class FieldSettingsBuilder
    {
        public static FieldSettingsBool CreateBool(string name, bool defaultValue = false) => new FieldSettingsBool(name, defaultValue);

        public static FieldSettingsDecimal CreateDecimal(string name, decimal defaultValue = 0) => new FieldSettingsDecimal(name, defaultValue);

        public static FieldSettingsFloat CreateFloat(string name, float defaultValue) => new FieldSettingsFloat(name, defaultValue);

        public static FieldSettingsDouble CreateDouble(string name, double defaultValue) => new FieldSettingsDouble(name, defaultValue);

        public static FieldSettingsInteger CreateInteger(string name, int defaultValue = 0) => new FieldSettingsInteger(name, defaultValue);

        public static FieldSettingsString CreateString(string name, string defaultValue) => new FieldSettingsString(name, defaultValue);

        public static FieldSettingsEnum<T> CreateEnum<T>(string name, T defaultValue) where T : struct, Enum => new FieldSettingsEnum<T>(name, defaultValue);

        public static FieldSettingsArray<T> CreateArray<T>(string name, T[] defaultValue) => new FieldSettingsArray<T>(name, defaultValue);
    }

    public interface IHasSettings
    {
        void SetSettings(CommonSettings settings);
    }

    /// <summary>
    /// A section that fills in its defaults when it is created.
    /// </summary>
    public interface IHasSettingsDefault
    {
        void SetDefaults();
    }
}
