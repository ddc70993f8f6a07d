/*
 * Keeps a working list of the ClusterLabelType values that are switched on, shows four of them as
 * bool properties for binding, and writes the list back to a ClusterLabelsSettings model after
 * each change. SetSettings loads the list from the model and raises change notices for all four
 * properties. It must run before any setter changes a value, because SaveSettings dereferences the
 * model without a null check. Each setter goes through AddOrRemoveSetting, then saves and notifies
 * only when the list really changed.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;

using WelteZa.Common.Settings;
using WelteZa.UI.Kit;

namespace WelteZa.Processing.Clusters.Settings.WPF
{
    public class ClusterLabelsSettingsViewModel : ExNotifyBase, IHasSettings
    {
        #region Properties

        public bool ShowFormationLabel
        {
            get => values.Contains(ClusterLabelType.FormationTime);
            set
            {
                // Setting true when the label is already on, or false when it is already off,
                // makes this return false, so nothing is saved and no change notice is raised.
                if (AddOrRemoveSetting(ClusterLabelType.FormationTime, value))
                {
                    SaveSettings();
                    OnPropertyChanged(nameof(ShowFormationLabel));
                }
            }
        }

        public bool ShowTradesCountLabel
        {
            get => values.Contains(ClusterLabelType.TradesCount);
            set
            {
                if (AddOrRemoveSetting(ClusterLabelType.TradesCount, value))
                {
                    SaveSettings();
                    OnPropertyChanged(nameof(ShowTradesCountLabel));
                }
            }
        }

        public bool ShowPriceRangeLabel
        {
            get => values.Contains(ClusterLabelType.PriceRange);
            set
            {
                if (AddOrRemoveSetting(ClusterLabelType.PriceRange, value))
                {
                    SaveSettings();
                    OnPropertyChanged(nameof(ShowPriceRangeLabel));
                }
            }
        }

        public bool ShowIntensityLabel
        {
            get => values.Contains(ClusterLabelType.Intensity);
            set
            {
                if (AddOrRemoveSetting(ClusterLabelType.Intensity, value))
                {
                    SaveSettings();
                    OnPropertyChanged(nameof(ShowIntensityLabel));
                }
            }
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Working copy of the visible labels, in load order, with labels that are switched on
        /// later appended at the end.
        /// </summary>
        private readonly List<ClusterLabelType> values = new List<ClusterLabelType>();

        private ClusterLabelsSettings? model;

        #endregion

        #region IHasSettings implementation

        public void SetSettings(CommonSettings settings)
        {
            ArgumentNullException.ThrowIfNull(settings, nameof(settings));

            this.model = settings.GetOrCreate<ClusterLabelsSettings>();
            // Clearing first makes the list mirror the model instead of merging with earlier
            // state.
            this.values.Clear();
            this.values.AddRange(this.model.VisibleLabels);

            OnPropertyChanged(nameof(ShowFormationLabel));
            OnPropertyChanged(nameof(ShowTradesCountLabel));
            OnPropertyChanged(nameof(ShowPriceRangeLabel));
            OnPropertyChanged(nameof(ShowIntensityLabel));
        }

        #endregion

        #region Private methods

        private bool AddOrRemoveSetting(ClusterLabelType type, bool add)
        {
            if (!add)
                return this.values.Remove(type);

            if (!values.Contains(type))
            {
                this.values.Add(type);
                return true;
            }

            return false;
        }

        private void SaveSettings()
        {
            // ToArray hands the model a separate array, so later edits to values reach it only at
            // the next save.
            this.model!.VisibleLabels = values.ToArray();
            this.model.Save(true);
        }

        #endregion
    }
}
