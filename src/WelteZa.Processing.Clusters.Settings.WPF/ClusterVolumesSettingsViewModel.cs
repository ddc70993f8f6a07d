/*
 * Keeps a working list of visible volume kinds, shows five of them as bool properties for binding,
 * and writes the list to the VisibleVolumes of a ClusterVolumesSettings model on each change. The
 * entries are ClusterLabelType members, from TotalVolumes to DeltaVolumes. SetSettings loads the
 * list from the model and must come before any setter changes a value, since SaveSettings uses the
 * model without a null check. Setters save and notify only when AddOrRemoveSetting reports an
 * actual change.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;

using WelteZa.Common.Settings;
using WelteZa.UI.Kit;

namespace WelteZa.Processing.Clusters.Settings.WPF
{
    public class ClusterVolumesSettingsViewModel : ExNotifyBase, IHasSettings
    {
        #region Properties

        public bool ShowTotalVolumes
        {
            get => values.Contains(ClusterLabelType.TotalVolumes);
            set
            {
                // A repeated assignment such as true on an already shown total returns false here
                // and skips both the save and the notice.
                if (AddOrRemoveSetting(ClusterLabelType.TotalVolumes, value))
                {
                    // Saving comes before the notice, so handlers of the change event see a model
                    // that already holds the new list.
                    SaveSettings();
                    OnPropertyChanged(nameof(ShowTotalVolumes));
                }
            }
        }

        public bool ShowAverageVolumes
        {
            get => values.Contains(ClusterLabelType.AverageVolumes);
            set
            {
                if (AddOrRemoveSetting(ClusterLabelType.AverageVolumes, value))
                {
                    SaveSettings();
                    OnPropertyChanged(nameof(ShowAverageVolumes));
                }
            }
        }

        public bool ShowBuyVolumes
        {
            get => values.Contains(ClusterLabelType.BuyVolumes);
            set
            {
                if (AddOrRemoveSetting(ClusterLabelType.BuyVolumes, value))
                {
                    SaveSettings();
                    OnPropertyChanged(nameof(ShowBuyVolumes));
                }
            }
        }

        public bool ShowSellVolumes
        {
            get => values.Contains(ClusterLabelType.SellVolumes);
            set
            {
                if (AddOrRemoveSetting(ClusterLabelType.SellVolumes, value))
                {
                    SaveSettings();
                    OnPropertyChanged(nameof(ShowSellVolumes));
                }
            }
        }

        public bool ShowDeltaVolumes
        {
            get => values.Contains(ClusterLabelType.DeltaVolumes);
            set
            {
                if (AddOrRemoveSetting(ClusterLabelType.DeltaVolumes, value))
                {
                    SaveSettings();
                    OnPropertyChanged(nameof(ShowDeltaVolumes));
                }
            }
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Working copy of the visible volume kinds, in load order, with new entries appended at
        /// the end.
        /// </summary>
        private readonly List<ClusterLabelType> values = new List<ClusterLabelType>();

        private ClusterVolumesSettings? model;

        #endregion

        #region IHasSettings implementation

        public void SetSettings(CommonSettings settings)
        {
            ArgumentNullException.ThrowIfNull(settings, nameof(settings));

            this.model = settings.GetOrCreate<ClusterVolumesSettings>();
            // Clearing before AddRange makes the list match the model exactly when settings are
            // swapped.
            this.values.Clear();
            this.values.AddRange(this.model.VisibleVolumes);

            // All five notices are raised because any of them may differ after loading a different
            // model.
            OnPropertyChanged(nameof(ShowTotalVolumes));
            OnPropertyChanged(nameof(ShowAverageVolumes));
            OnPropertyChanged(nameof(ShowBuyVolumes));
            OnPropertyChanged(nameof(ShowSellVolumes));
            OnPropertyChanged(nameof(ShowDeltaVolumes));
        }

        #endregion

        #region Private methods

        private bool AddOrRemoveSetting(ClusterLabelType type, bool add)
        {
            // Remove returns false when the value is absent, which serves as the no-change signal.
            if (!add)
                return this.values.Remove(type);

            // The Contains check keeps the list free of repeats, so a second true on the same kind
            // changes nothing.
            if (!values.Contains(type))
            {
                this.values.Add(type);
                return true;
            }

            return false;
        }

        private void SaveSettings()
        {
            // ToArray gives the model its own array, so edits to values do not reach it until the
            // next save.
            this.model!.VisibleVolumes = values.ToArray();
            this.model.Save(true);
        }

        #endregion
    }
}
