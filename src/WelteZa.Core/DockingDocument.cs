using System.Reflection;

using WelteZa.UI.Kit;
using WelteZa.UI.Localization;

namespace WelteZa.Core
{
    /// <summary>
    /// Base of the shell's tabs: its header state, and its state saved and restored through
    /// TabState sections.
    /// </summary>
    [Obfuscation]
    public abstract class DockingDocument : ExNotifyBase, ITabDocument
    {
        private string tabName = "guid" + Guid.NewGuid().ToString("N");
        private ExNotifyBase? stateViewModel;

        public string TabName
        {
            get => tabName;
            set => SetProperty(ref tabName, value);
        }

        public bool AllowMaximize { get; set; } = true;

        public bool AllowClose { get; set; } = true;

        /// <summary>
        /// What the tab's header shows: a text, or the state of the tab's connector.
        /// </summary>
        public ExNotifyBase? StateViewModel
        {
            get => stateViewModel;
            protected set => SetProperty(ref stateViewModel, value);
        }

        /// <summary>
        /// Restores the tab from a saved state.
        /// </summary>
        public abstract void SetSettings(TabState state);

        /// <summary>
        /// The tab's state to save.
        /// </summary>
        public abstract TabState GetSettings();

        /// <summary>
        /// The header shows the key's text.
        /// </summary>
        protected void CreateTextState(ILocalizationKey textKey)
        {
            StateViewModel = new TextStateViewModel(textKey);
        }
    }
}
