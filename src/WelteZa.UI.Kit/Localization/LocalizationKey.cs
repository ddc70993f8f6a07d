using System.Runtime.CompilerServices;

namespace WelteZa.UI.Localization
{
    public sealed class LocalizationKey : ILocalizationKey
    {
        private LocalizationKey(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// The name defaults to the caller's member name, so a key field created without one is
        /// named after the field.
        /// </summary>
        public static ILocalizationKey Create([CallerMemberName] string name = "")
        {
            return new LocalizationKey(name);
        }

        public string Localize() => LanguageService.Current.Localize(Name);

        public override string ToString() => Localize();
    }
}
