using System.Collections.Concurrent;
using System.Globalization;

namespace WelteZa.UI.Localization
{
    /// <summary>
    /// Records the language dictionaries that the parts register, and gives the texts of the
    /// current language. Where the WPF runtime is loaded, LanguageResources merges the current
    /// language's dictionaries into the application's resources and hands their texts here;
    /// elsewhere Localize gives the key's name.
    /// </summary>
    public sealed class LanguageService
    {
        private readonly List<string> dictionaries = new List<string>();
        private readonly ConcurrentDictionary<string, string> texts = new ConcurrentDictionary<string, string>();

        public static LanguageService Current { get; } = new LanguageService();

        /// <summary>
        /// ru-RU where the user's interface language is Russian, otherwise en-US.
        /// </summary>
        public string Language { get; } = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ru" ? "ru-RU" : "en-US";

        internal IReadOnlyList<string> Dictionaries
        {
            get
            {
                lock (dictionaries)
                    return dictionaries.ToArray();
            }
        }

        /// <summary>
        /// Records a dictionary by its component path, such as
        /// "/Assembly;component/Localization/Name-Lang.en-US.xaml".
        /// </summary>
        public void Register(string uri)
        {
            lock (dictionaries)
                dictionaries.Add(uri);

            if (AppDomain.CurrentDomain.GetAssemblies().Any(x => x.GetName().Name == "PresentationFramework"))
                LanguageResources.Merge();
        }

        public string Localize(string name) => texts.TryGetValue(name, out var text) ? text : name;

        internal bool IsCurrent(string uri) => uri.EndsWith("." + Language + ".xaml", StringComparison.OrdinalIgnoreCase);

        internal void SetText(string name, string text) => texts[name] = text;
    }
}
