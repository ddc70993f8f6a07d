using WelteZa.UI.Kit;

namespace WelteZa.Core
{
    /// <summary>
    /// The shell's open tabs.
    /// </summary>
    public interface IApplicationTabProvider
    {
        ITabDocument? ActiveTab { get; }

        /// <summary>
        /// Shows the tab and makes it the active one.
        /// </summary>
        void Add(ITabDocument tab);
    }
}
