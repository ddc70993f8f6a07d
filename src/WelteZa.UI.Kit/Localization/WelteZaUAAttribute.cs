namespace WelteZa.UI.Localization
{
    /// <summary>
    /// Marks a setting shown to the user: Signature names it, DisplayRes is the resource key of its
    /// display text, OrderIndex places it among the others.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class WelteZaUAAttribute : Attribute
    {
        public string? Signature { get; set; }

        public string? DisplayRes { get; set; }

        public int OrderIndex { get; set; }
    }
}
