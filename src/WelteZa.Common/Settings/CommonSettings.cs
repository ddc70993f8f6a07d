using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using WelteZa.Common.Services;

namespace WelteZa.Common.Settings
{
    /// <summary>
    /// A section of the settings tree: typed field values and child sections, saved as JSON
    /// through the file service of the top section that has one. A child comes back as the class
    /// registered under its SectionType.
    /// </summary>
    public class CommonSettings
    {
        private const string TypeKey = "$type";
        private const string SectionsKey = "$sections";

        /// <summary>
        /// One lock for the whole tree, since sections move between parents.
        /// </summary>
        private static readonly object SyncRoot = new object();
        private static readonly Dictionary<string, Type> SectionTypes = new Dictionary<string, Type>();
        private static readonly Dictionary<Type, CommonSettings> Defaults = new Dictionary<Type, CommonSettings>();

        private readonly DisposableAction<CommonSettings> changed = new DisposableAction<CommonSettings>();
        private readonly Dictionary<string, object?> cache = new Dictionary<string, object?>();
        private readonly HashSet<string> changedFields = new HashSet<string>();
        private List<CommonSettings> sections = new List<CommonSettings>();
        private List<CommonSettings> savedSections = new List<CommonSettings>();
        private JsonObject values = new JsonObject();
        private JsonObject savedValues = new JsonObject();
        private bool sectionsChanged;
        private CommonSettings? parent;
        private IFileService? fileService;

        public string SectionType { get; protected set; } = string.Empty;

        /// <summary>
        /// True until the section has been loaded or saved.
        /// </summary>
        public bool IsNew { get; private set; } = true;

        public int Count
        {
            get { lock (SyncRoot) return sections.Count; }
        }

        public static void RegisterSectionType<T>(string name) where T : CommonSettings, new()
        {
            lock (SyncRoot)
            {
                SectionTypes[name] = typeof(T);
            }
        }

        /// <summary>
        /// The one instance of the type, loaded from its own file in the data folder unless its
        /// constructor set a file service.
        /// </summary>
        public static T Default<T>() where T : CommonSettings, new()
        {
            lock (Defaults)
            {
                if (Defaults.TryGetValue(typeof(T), out var existing))
                    return (T)existing;

                var settings = new T();
                if (settings.fileService == null)
                {
                    settings.SetFileService(FileServiceManager.Default.GetFileService(typeof(T).FullName + ".json"));
                    settings.Load();
                }

                (settings as IHasSettingsDefault)?.SetDefaults();
                Defaults.Add(typeof(T), settings);
                return settings;
            }
        }

        public void SetFileService(IFileService fileService)
        {
            this.fileService = fileService;
        }

        /// <summary>
        /// Replaces the values and sections with those in the file; nothing changes without a file.
        /// </summary>
        public void Load()
        {
            var text = fileService?.Read();
            if (string.IsNullOrWhiteSpace(text))
                return;

            var node = JsonNode.Parse(text) as JsonObject ?? throw new JsonException("The settings file holds no object.");
            lock (SyncRoot)
            {
                ReadFrom(node);
            }
        }

        /// <summary>
        /// Writes the tree when something in it changed, or always when forced, then runs the
        /// changed handlers of every section that changed.
        /// </summary>
        public void Save(bool force = false)
        {
            var changedSections = new List<CommonSettings>();
            lock (SyncRoot)
            {
                var root = this;
                CommonSettings? stored = null;
                for (var section = this; section != null; section = section.parent)
                {
                    root = section;
                    if (section.fileService != null)
                        stored = section;
                }

                root = stored ?? root;

                root.CollectChanged(changedSections);
                if ((force || changedSections.Count > 0) && root.fileService != null)
                    root.fileService.Write(root.WriteTo().ToJsonString(new JsonSerializerOptions { WriteIndented = true }));

                root.AcceptChanges();
            }

            foreach (var section in changedSections)
                section.changed.Invoke(section);
        }

        /// <summary>
        /// The handler runs with the section each time it, or a section in it, changed and is saved.
        /// </summary>
        public IDisposable AddChangedHandler(Action<CommonSettings> handler) => changed.Attach(handler);

        /// <summary>
        /// Puts back, in the same objects, the values and sections that the section and its
        /// children had when last loaded or saved, so the next Save sees no changes.
        /// </summary>
        public void ResetChanges()
        {
            lock (SyncRoot)
            {
                values = (JsonObject)savedValues.DeepClone();
                cache.Clear();
                changedFields.Clear();
                sections.ForEach(x => x.parent = null);
                sections = new List<CommonSettings>(savedSections);
                sections.ForEach(x => x.parent = this);
                sectionsChanged = false;
                sections.ForEach(x => x.ResetChanges());
            }
        }

        /// <summary>
        /// The first child section of the type, created and added when there is none.
        /// </summary>
        public T GetOrCreate<T>() where T : CommonSettings, new()
        {
            var section = GetSections<T>().FirstOrDefault();
            if (section != null)
                return section;

            section = new T();
            AddSection(section);
            (section as IHasSettingsDefault)?.SetDefaults();
            return section;
        }

        public IEnumerable<T> GetSections<T>() where T : CommonSettings
        {
            // The static constructor registers the section type, so loaded sections of it can be
            // turned into it here.
            RuntimeHelpers.RunClassConstructor(typeof(T).TypeHandle);
            lock (SyncRoot)
            {
                for (var i = 0; i < sections.Count; i++)
                {
                    var section = sections[i];
                    if (section.GetType() == typeof(CommonSettings) && SectionTypes.TryGetValue(section.SectionType, out var type))
                        ReplaceSection(section, section.ConvertTo(type));
                }

                return sections.OfType<T>().ToArray();
            }
        }

        /// <summary>
        /// Adds the section unless it is in this one already.
        /// </summary>
        public bool TryAdd(CommonSettings section)
        {
            lock (SyncRoot)
            {
                if (section.parent == this)
                    return false;

                AddSection(section);
                return true;
            }
        }

        /// <summary>
        /// Removes the section from its parent.
        /// </summary>
        public void Delete()
        {
            lock (SyncRoot)
            {
                parent?.RemoveSection(this);
            }
        }

        /// <summary>
        /// The section as the type. A section of another class in a tree becomes the type in its
        /// place, with its values and child sections, so what is set on it is saved with the tree;
        /// a detached one is copied into a new, detached one.
        /// </summary>
        public T Convert<T>() where T : CommonSettings, new()
        {
            lock (SyncRoot)
            {
                if (this is T settings)
                    return settings;

                if (parent != null)
                {
                    var converted = (T)ConvertTo(typeof(T));
                    converted.parent!.ReplaceSection(this, converted);
                    parent = null;
                    return converted;
                }

                var copy = new T();
                copy.ReadFrom(WriteTo());
                return copy;
            }
        }

        protected void AddSection(CommonSettings section)
        {
            lock (SyncRoot)
            {
                section.parent?.RemoveSection(section);
                section.parent = this;
                sections.Add(section);
                sectionsChanged = true;
            }
        }

        protected void RemoveSection(CommonSettings section)
        {
            lock (SyncRoot)
            {
                // By reference, since a section class may compare by value.
                var index = sections.FindIndex(x => ReferenceEquals(x, section));
                if (index >= 0)
                {
                    sections.RemoveAt(index);
                    section.parent = null;
                    sectionsChanged = true;
                }
            }
        }

        protected T GetValue<T>(FieldSettings<T> field)
        {
            lock (SyncRoot)
            {
                if (cache.TryGetValue(field.Name, out var cached))
                    return (T)cached!;

                var value = field.DefaultValue;
                if (values.TryGetPropertyValue(field.Name, out var node))
                {
                    try
                    {
                        value = field.Read(node);
                    }
                    catch (Exception ex) when (field.AutoResume && ex is not OutOfMemoryException)
                    {
                        value = field.DefaultValue;
                    }
                }

                cache[field.Name] = value;
                return value;
            }
        }

        protected void SetValue<T>(FieldSettings<T> field, T value)
        {
            lock (SyncRoot)
            {
                if (field.AreEqual(GetValue(field), value))
                    return;

                values[field.Name] = field.Write(value);
                cache[field.Name] = value;
                changedFields.Add(field.Name);
            }
        }

        /// <summary>
        /// True when the field was set to another value since the last load or save.
        /// </summary>
        protected bool IsChanged<T>(FieldSettings<T> field)
        {
            lock (SyncRoot)
            {
                return changedFields.Contains(field.Name);
            }
        }

        /// <summary>
        /// Puts the converted section in the place of the section, also among the saved sections.
        /// </summary>
        private void ReplaceSection(CommonSettings section, CommonSettings converted)
        {
            sections[sections.FindIndex(x => ReferenceEquals(x, section))] = converted;
            var saved = savedSections.FindIndex(x => ReferenceEquals(x, section));
            if (saved >= 0)
                savedSections[saved] = converted;
        }

        /// <summary>
        /// Keeps the values and sections as they are now for ResetChanges, and clears the flags.
        /// </summary>
        private void AcceptChanges()
        {
            savedValues = (JsonObject)values.DeepClone();
            savedSections = new List<CommonSettings>(sections);
            changedFields.Clear();
            sectionsChanged = false;
            IsNew = false;
            sections.ForEach(x => x.AcceptChanges());
        }

        private bool CollectChanged(List<CommonSettings> changedSections)
        {
            var isChanged = changedFields.Count > 0 || sectionsChanged;
            foreach (var section in sections)
                isChanged |= section.CollectChanged(changedSections);

            if (isChanged)
                changedSections.Add(this);

            return isChanged;
        }

        /// <summary>
        /// Moves the data of a loaded section into a new section of its registered class.
        /// </summary>
        private CommonSettings ConvertTo(Type type)
        {
            var result = (CommonSettings)Activator.CreateInstance(type)!;
            result.values = values;
            result.savedValues = savedValues;
            result.savedSections = savedSections;
            result.cache.Clear();
            result.changedFields.Clear();
            result.sections = sections;
            sections.ForEach(x => x.parent = result);
            sections = new List<CommonSettings>();
            result.parent = parent;
            result.IsNew = IsNew;
            result.fileService ??= fileService;
            return result;
        }

        private void ReadFrom(JsonObject node)
        {
            values = new JsonObject();
            cache.Clear();
            sections.ForEach(x => x.parent = null);
            sections = new List<CommonSettings>();
            foreach (var (name, value) in node)
            {
                if (name == SectionsKey && value is JsonArray array)
                {
                    foreach (var item in array.OfType<JsonObject>())
                    {
                        var sectionType = item[TypeKey]?.GetValue<string>() ?? string.Empty;
                        var section = SectionTypes.TryGetValue(sectionType, out var type)
                            ? (CommonSettings)Activator.CreateInstance(type)!
                            : new CommonSettings { SectionType = sectionType };
                        section.ReadFrom(item);
                        section.parent = this;
                        sections.Add(section);
                    }
                }
                else if (name != TypeKey)
                {
                    values[name] = value?.DeepClone();
                }
            }

            AcceptChanges();
        }

        private JsonObject WriteTo()
        {
            var node = new JsonObject { [TypeKey] = SectionType };
            foreach (var (name, value) in values)
                node[name] = value?.DeepClone();

            if (sections.Count > 0)
                node[SectionsKey] = new JsonArray(sections.Select(x => (JsonNode)x.WriteTo()).ToArray());

            return node;
        }
    }
}
