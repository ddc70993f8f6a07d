namespace WelteZa.Core
{
    /// <summary>
    /// How the DOM lays out its price levels.
    /// </summary>
    public enum DomMode
    {
        /// <summary>
        /// Every price step is a row.
        /// </summary>
        Full,

        /// <summary>
        /// Only price levels with volume are rows.
        /// </summary>
        Compact,
    }
}
