namespace WelteZa.UI.Kit
{
    /// <summary>
    /// A document docked in the shell: a tab, or a panel of a trading tab.
    /// </summary>
    public interface ITabDocument
    {
        /// <summary>
        /// Unique name of the document in the docking layout.
        /// </summary>
        string TabName { get; set; }

        bool AllowMaximize { get; set; }

        bool AllowClose { get; set; }
    }
}
