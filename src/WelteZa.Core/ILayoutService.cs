using WelteZa.UI.Kit;

namespace WelteZa.Core
{
    /// <summary>
    /// Knows the tab types, opens tabs by type, and saves and restores the open tabs.
    /// </summary>
    public interface ILayoutService
    {
        /// <summary>
        /// Tabs of the type are made by the factory, or by the default constructor without one.
        /// </summary>
        void RegisterTabType<T>(string tabType, Func<ITabDocument>? factory = null) where T : DockingDocument, new();

        /// <summary>
        /// Creates a tab of the registered type and adds it to the shell.
        /// </summary>
        ITabDocument OpenTab(string tabType);

        /// <summary>
        /// Opens a tab for each saved tab state whose type is registered, with that state.
        /// </summary>
        void RestoreTabs();

        /// <summary>
        /// Replaces the saved tab states with those of the open tabs and writes them.
        /// </summary>
        void SaveTabs();
    }
}
