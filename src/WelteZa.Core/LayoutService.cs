using WelteZa.Common.Settings;
using WelteZa.UI.Kit;

namespace WelteZa.Core
{
    /// <summary>
    /// The shell's tabs: the registered tab types, the open tabs and the active one. The open
    /// tabs' states are saved in StateSettings, in their order, and restored from it.
    /// </summary>
    public class LayoutService : ExNotifyBase, ILayoutService, IApplicationTabProvider
    {
        private readonly Dictionary<string, Func<ITabDocument>> tabTypes = new Dictionary<string, Func<ITabDocument>>();
        private ITabDocument? activeTab;

        public ExObservableList<ITabDocument> Tabs { get; } = new ExObservableList<ITabDocument>();

        public ITabDocument? ActiveTab
        {
            get => activeTab;
            set => SetProperty(ref activeTab, value);
        }

        public void RegisterTabType<T>(string tabType, Func<ITabDocument>? factory = null) where T : DockingDocument, new()
        {
            tabTypes[tabType] = factory ?? (() => new T());
        }

        public ITabDocument OpenTab(string tabType)
        {
            var tab = tabTypes[tabType]();
            Add(tab);
            return tab;
        }

        public void Add(ITabDocument tab)
        {
            Tabs.Add(tab);
            ActiveTab = tab;
        }

        /// <summary>
        /// Removes and disposes the tab; its state is no longer saved.
        /// </summary>
        public void Close(ITabDocument tab)
        {
            Tabs.Remove(tab);
            if (ReferenceEquals(ActiveTab, tab))
            {
                ActiveTab = Tabs.LastOrDefault();
            }

            (tab as IDisposable)?.Dispose();
        }

        public void RestoreTabs()
        {
            // A section whose class is not loaded yet comes as a plain section: it is read as a
            // TabState for its type, and the tab converts it to its own state class.
            foreach (var section in CommonSettings.Default<StateSettings>().GetSections<CommonSettings>())
            {
                var state = section as TabState ?? section.Convert<TabState>();
                if (tabTypes.TryGetValue(state.TabType, out var factory) && factory() is DockingDocument tab)
                {
                    tab.SetSettings(state);
                    Add(tab);
                }
            }
        }

        public void SaveTabs()
        {
            var storage = CommonSettings.Default<StateSettings>();
            foreach (var section in storage.GetSections<CommonSettings>())
            {
                section.Delete();
            }

            foreach (var tab in Tabs.OfType<DockingDocument>())
            {
                storage.TryAdd(tab.GetSettings());
            }

            storage.Save();
        }
    }
}
