namespace WelteZa.UI.Localization
{
    /// <summary>
    /// A text of the user interface, named by its resource key in the language dictionaries.
    /// </summary>
    public interface ILocalizationKey
    {
        string Name { get; }

        /// <summary>
        /// The text for the current language; the key's name where no dictionary holds it.
        /// </summary>
        string Localize();
    }
}
