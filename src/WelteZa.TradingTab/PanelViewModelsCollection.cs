using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

using WelteZa.Common;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager.WPF;
using WelteZa.Core;
using WelteZa.UI.Kit;

namespace WelteZa.TradingTab
{
    /// <summary>
    /// Collection of various panels.
    /// </summary>
    internal class PanelViewModelsCollection : DisposableBase, INotifyCollectionChanged, IReadOnlyCollection<PanelViewModel>
    {
        private readonly ExObservableList<PanelViewModel> panels;

        private readonly PanelViewModelsUpdater updater;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PanelViewModelsCollection()
        {
            panels = new ExObservableList<PanelViewModel>();
            // Events are raised again with this collection as sender instead of the inner list.
            panels.CollectionChanged += (sender, args) => CollectionChanged?.Invoke(this, args);
            AttachDispose(updater = new PanelViewModelsUpdater(panels));
        }

        /// <inheritdoc/>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Number of panels in the list.
        /// </summary>
        public int Count => panels.Count;

        /// <summary>
        /// Panels updater.
        /// </summary>
        public PanelViewModelsUpdater Updater => updater;

        /// <inheritdoc/>
        public IEnumerator<PanelViewModel> GetEnumerator() => panels.GetEnumerator();

        /// <inheritdoc/>
        IEnumerator IEnumerable.GetEnumerator() => panels.GetEnumerator();

        /// <summary>
        /// Add previously created panel to the list.
        /// </summary>
        /// <param name="instrumentKey">Instrument key.</param>
        /// <param name="panelSettings">Panel settings.</param>
        public void AddExistingPanel(IInstrumentKey instrumentKey, TradingTabPanelState panelSettings)
        {
            // An unrecognised saved panel type yields null and that entry is skipped without
            // error.
            PanelViewModel panel = panelSettings.PanelType.CreatePanelByType();
            if (panel != null)
            {
                if (panel is DomModulesPanelViewModel domModulesPanelViewModel)
                {
                    domModulesPanelViewModel.InitializeViewModel(panelSettings.PanelType, instrumentKey);
                }
                else
                {
                    panel.SetInstrumentKey(instrumentKey);
                }
                // The saved settings object is reused as is and is not added to the tab state
                // again, unlike new panels.
                panel.SetSettings(panelSettings);
                panel.TabName = panelSettings.PanelName;
                panel.IsLayoutRestored = true;
                AddToList(panel);
            }
        }

        /// <summary>
        /// Create and add panels with required instrument models.
        /// </summary>
        /// <param name="tradingTabState">Trading tab state settings.</param>
        /// <param name="models">Panel models.</param>
        /// <returns>True - at least one panel has been created.</returns>
        public bool AddNewPanels(TradingTabState tradingTabState, params InstrumentViewModel[] models)
        {
            bool added = false;
            for (int i = 0; i < models.Length; ++i)
            {
                PanelViewModel panel = models[i].CreatePanel(out var panelType);
                if (panel != null)
                {
                    AddNewPanel(tradingTabState, panel, panelType);
                    added = true;
                }
            }
            // An empty models array returns false.
            return added;
        }

        /// <summary>
        /// Initialize panels order and syncronization.
        /// </summary>
        public void InitializePanels()
        {
            // The updater gets the first DOM panel, or null if there is none. It must be set up
            // before each panel is initialized.
            updater.InitializeUpdater(panels.OfType<DomPanelViewModel>().FirstOrDefault());
            panels.ForEach(panel => updater.InitializePanel(panel));
        }

        /// <summary>
        /// Remove panel from the list.
        /// </summary>
        /// <param name="panel">Panel view model.</param>
        public void Remove(PanelViewModel panel)
        {
            if (panel != null)
            {
                // The panel is disposed before it leaves the list, so handlers of the removal
                // event see an already disposed panel.
                panel.Dispose();
                panels.Remove(panel);
            }
        }

        /// <summary>
        /// We have to add transparent empty panel if count of panels falls to one.
        /// Remove this empty panel if it's not the only one.
        /// </summary>
        /// <param name="tradingTabState">Trading tab state settings.</param>
        public void CheckFakePanel(TradingTabState tradingTabState)
        {
            // A single panel gets an invisible filler as its partner, bringing the count to two.
            // At exactly two the filler is kept, and zero panels are left alone.
            if (panels.Count == 1)
            {
                AddNewPanel(tradingTabState, new FakePanelViewModel(), FakePanelViewModel.PanelType);
            }
            else if (panels.Count > 2)
            {
                // This is null when no filler exists, and Remove ignores null, so extra real
                // panels alone change nothing.
                FakePanelViewModel fakePanel = panels.OfType<FakePanelViewModel>().FirstOrDefault();
                Remove(fakePanel);
            }
        }

        private TradingTabPanelState AddNewPanel(TradingTabState tradingTabState, PanelViewModel panel, string panelType)
        {
            var panelSettings = new TradingTabPanelState
            {
                PanelType = panelType,
                PanelName = panel.TabName
            };

            // The settings go into the tab state before the panel receives them, so the tab's
            // saved state lists every new panel.
            tradingTabState.AddPanelSettings(panelSettings);
            panel.SetSettings(panelSettings);
            AddToList(panel);
            return panelSettings;
        }

        private void AddToList(PanelViewModel panel)
        {
            panels.Add(panel);
            // Panels are disposed together with this collection.
            AttachDispose(panel);
        }
    }
}
