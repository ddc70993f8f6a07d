/*
 * Defines stored settings sections for cluster display and the WPF view models that edit them.
 * ClusterSettings is a root section that holds four child sections, each reached through
 * GetOrCreate. Each section class registers its own type name in a static constructor and stores
 * its values through static field descriptors that carry defaults. ClusterSettingsViewModel passes
 * one ClusterSettings section to its child view models. Those view models copy values into backing
 * fields, then write each user change back to their section and call Save(true). The fill-option
 * view model also renumbers entries, keeps at most one histogram when single-histogram mode is on,
 * and adds or removes a separate price entry.
 */
using WelteZa.Common;
using WelteZa.Common.Settings;
using WelteZa.UI.Kit;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace WelteZa.Processing.Clusters.Settings.WPF
{
    #region Settings

    /// <summary>
    /// Root section with no fields of its own; each property below returns the child section of
    /// that type through GetOrCreate, so reading a property is how the child is reached.
    /// </summary>
    public class ClusterSettings : CommonSettings
    {
        private const string SectionTypeName = "ClusterSettings";

        /// <summary>
        /// Registers the type name once, before any instance exists; the instance constructor then
        /// stamps the same name on SectionType.
        /// </summary>
        static ClusterSettings()
        {
            RegisterSectionType<ClusterSettings>(SectionTypeName);
        }

        public ClusterSettings()
        {
            SectionType = SectionTypeName;
        }

        public ClusterCommonSettings CommonSettings => GetOrCreate<ClusterCommonSettings>();

        public ClusterLabelsSettings LabelsSettings => GetOrCreate<ClusterLabelsSettings>();

        public ClusterVolumesSettings VolumesSettings => GetOrCreate<ClusterVolumesSettings>();

        public ClusterFillOptionsSettings FillOptionsSettings => GetOrCreate<ClusterFillOptionsSettings>();
    }

    public class ClusterCommonSettings : CommonSettings
    {
        private const string SectionTypeName = "ClusterCommonSettings";

        /// <summary>
        /// The field descriptors are static, so their names and defaults are shared by every
        /// instance; GridSize defaults to 10, grid lines to off and alignment to Bottom.
        /// </summary>
        private static readonly FieldSettingsBool FieldShowGridLines = FieldSettingsBuilder.CreateBool("showGridLines", false);
        private static readonly FieldSettingsInteger FieldGridSize = FieldSettingsBuilder.CreateInteger("gridSize", 10);
        private static readonly FieldSettingsEnum<ClusterGridAlignment> FieldGridAlignment = FieldSettingsBuilder.CreateEnum("gridAlignment", ClusterGridAlignment.Bottom);

        static ClusterCommonSettings()
        {
            RegisterSectionType<ClusterCommonSettings>(SectionTypeName);
        }

        public ClusterCommonSettings()
        {
            SectionType = SectionTypeName;
            // AutoResume is set on the shared static descriptors, so every construction sets it
            // again for all instances of this class.
            FieldShowGridLines.AutoResume = true;
            FieldGridSize.AutoResume = true;
            FieldGridAlignment.AutoResume = true;
        }

        public bool ShowGridLines
        {
            get => GetValue(FieldShowGridLines);
            set => SetValue(FieldShowGridLines, value);
        }

        public int GridSize
        {
            get => GetValue(FieldGridSize);
            set => SetValue(FieldGridSize, value);
        }

        public ClusterGridAlignment GridAlignment
        {
            get => GetValue(FieldGridAlignment);
            set => SetValue(FieldGridAlignment, value);
        }
    }

    public class ClusterFillOptionsSettings : CommonSettings, IHasSettingsDefault
    {
        private const string SectionTypeName = "ClusterFillOptionsSettings";
        private static readonly FieldSettingsBool FieldShowSingleHistogram = FieldSettingsBuilder.CreateBool("showSingleHistogram", false);

        static ClusterFillOptionsSettings()
        {
            RegisterSectionType<ClusterFillOptionsSettings>(SectionTypeName);
        }

        public ClusterFillOptionsSettings()
        {
            SectionType = SectionTypeName;
            FieldShowSingleHistogram.AutoResume = true;
        }

        public bool ShowSingleHistogram
        {
            get => GetValue(FieldShowSingleHistogram);
            set => SetValue(FieldShowSingleHistogram, value);
        }

        /// <summary>
        /// Entries are the child sections of this type, returned in stored order; ActiveValues then
        /// sorts the active ones by DisplayIndex, e.g. active entries with indexes 3 and 1 come
        /// back as [index 1, index 3].
        /// </summary>
        public IEnumerable<ClusterFillOptionValueSettings> AvailableValues => GetSections<ClusterFillOptionValueSettings>();

        /// <summary>
        /// True when at least one entry is active; false for an empty list.
        /// </summary>
        public bool HasValues => AvailableValues.Any(x => x.IsActive);

        public ClusterFillOptionValueSettings[] ActiveValues => AvailableValues.Where(x => x.IsActive).OrderBy(x => x.DisplayIndex).ToArray();

        /// <summary>
        /// Seeds the default list only when the section has no children, so a second call, or a
        /// call on a loaded section, adds nothing.
        /// </summary>
        public void SetDefaults()
        {
            if (Count == 0)
            {
                // Eleven entries, one per fill type listed; only Volume and TradesCount start
                // active, and every entry keeps DisplayIndex 0 and HistogramType LevelMax from the
                // field defaults until the view model renumbers them.
                new List<ClusterFillOptionValueSettings> {
                    new ClusterFillOptionValueSettings
                    {
                        Type = ClusterFillOptionType.Volume,
                        IsActive = true
                    },
                    new ClusterFillOptionValueSettings
                    {
                        Type = ClusterFillOptionType.Intensity,
                    },
                    new ClusterFillOptionValueSettings
                    {
                        Type = ClusterFillOptionType.IntensityBuy,
                    },
                    new ClusterFillOptionValueSettings
                    {
                        Type = ClusterFillOptionType.IntensitySell,
                    },
                    new ClusterFillOptionValueSettings
                    {
                        Type = ClusterFillOptionType.TimeDuration,
                    },
                    new ClusterFillOptionValueSettings
                    {
                        Type = ClusterFillOptionType.TradesCount,
                        IsActive = true
                    },
                    new ClusterFillOptionValueSettings
                    {
                        Type = ClusterFillOptionType.TradesBuy,
                    },
                    new ClusterFillOptionValueSettings
                    {
                        Type = ClusterFillOptionType.TradesSell,
                    },
                    new ClusterFillOptionValueSettings
                    {
                        Type = ClusterFillOptionType.VolumeDelta,
                    },
                    new ClusterFillOptionValueSettings
                    {
                        Type = ClusterFillOptionType.VolumeBuy,
                    },
                    new ClusterFillOptionValueSettings
                    {
                        Type = ClusterFillOptionType.VolumeSell,
                    },
                }
                .ForEach(AddSection);
            }
        }

        public void Add(ClusterFillOptionValueSettings valuesSettings)
        {
            AddSection(valuesSettings);
        }

        public void Remove(ClusterFillOptionValueSettings valuesSettings)
        {
            base.RemoveSection(valuesSettings);
        }

        /// <summary>
        /// Returns null unless single-histogram mode is on; then returns the first entry whose
        /// HistogramType is not None, else the first entry of all. With no entries at all, First
        /// throws InvalidOperationException.
        /// </summary>
        public ClusterFillOptionValueSettings? GetSettingsOverride()
        {
            if (ShowSingleHistogram)
            {
                return AvailableValues.FirstOrDefault(x => x.HistogramType != HistogramType.None) ?? AvailableValues.First();
            }

            return null;
        }
    }

    /// <summary>
    /// One fill option, stored as a child section of ClusterFillOptionsSettings.
    /// </summary>
    public class ClusterFillOptionValueSettings : CommonSettings
    {
        private const string SectionTypeName = "ClusterFillOptionValueSettings";
        private static readonly FieldSettingsEnum<ClusterFillOptionType> FieldType = FieldSettingsBuilder.CreateEnum("type", ClusterFillOptionType.Intensity);
        private static readonly FieldSettingsInteger FieldDisplayIndex = FieldSettingsBuilder.CreateInteger("displayindex", 0);
        private static readonly FieldSettingsBool FieldIsActive = FieldSettingsBuilder.CreateBool("isActive", false);
        /// <summary>
        /// HistogramType defaults to LevelMax, not None, so a new entry has a histogram unless set
        /// otherwise; CustomHistogramMax defaults to 1000.
        /// </summary>
        private static readonly FieldSettingsEnum<HistogramType> FieldHistogramType = FieldSettingsBuilder.CreateEnum("histogramType", HistogramType.LevelMax);
        private static readonly FieldSettingsDecimal FieldCustomHistogramMax = FieldSettingsBuilder.CreateDecimal("customHistogramMax", 1000);

        static ClusterFillOptionValueSettings()
        {
            RegisterSectionType<ClusterFillOptionValueSettings>(SectionTypeName);
        }

        public ClusterFillOptionValueSettings()
        {
            SectionType = SectionTypeName;
        }

        public ClusterFillOptionType Type
        {
            get => GetValue(FieldType);
            set => SetValue(FieldType, value);
        }

        public int DisplayIndex
        {
            get => GetValue(FieldDisplayIndex);
            set => SetValue(FieldDisplayIndex, value);
        }

        public bool IsActive
        {
            get => GetValue(FieldIsActive);
            set => SetValue(FieldIsActive, value);
        }

        public HistogramType HistogramType
        {
            get => GetValue(FieldHistogramType);
            set => SetValue(FieldHistogramType, value);
        }

        public decimal CustomHistogramMax
        {
            get => GetValue(FieldCustomHistogramMax);
            set => SetValue(FieldCustomHistogramMax, value);
        }
    }

    public class ClusterLabelsSettings : CommonSettings
    {
        private const string SectionTypeName = "ClusterLabelsSettings";
        /// <summary>
        /// Default labels are FormationTime and TradesCount; this array is passed as the field's
        /// default value.
        /// </summary>
        private static readonly ClusterLabelType[] DefaultVisibleLabels = { ClusterLabelType.FormationTime, ClusterLabelType.TradesCount };
        private static readonly FieldSettingsArray<ClusterLabelType> FieldVisibleLabels = FieldSettingsBuilder.CreateArray("visibleLabels", DefaultVisibleLabels);

        static ClusterLabelsSettings()
        {
            RegisterSectionType<ClusterLabelsSettings>(SectionTypeName);
        }

        public ClusterLabelsSettings()
        {
            SectionType = SectionTypeName;
            FieldVisibleLabels.AutoResume = true;
        }

        public ClusterLabelType[] VisibleLabels
        {
            get => GetValue(FieldVisibleLabels);
            set => SetValue(FieldVisibleLabels, value);
        }

        /// <summary>
        /// False both for a null array and for an empty one.
        /// </summary>
        public bool HasValues => VisibleLabels != null && VisibleLabels.Length > 0;

        public bool IsVisible(ClusterLabelType item)
        {
            return VisibleLabels.Contains(item);
        }
    }

    public class ClusterVolumesSettings : CommonSettings
    {
        private const string SectionTypeName = "ClusterVolumesSettings";
        /// <summary>
        /// Volume visibility reuses ClusterLabelType; the defaults are TotalVolumes and
        /// AverageVolumes.
        /// </summary>
        private static readonly ClusterLabelType[] DefaultVisibleVolumes = { ClusterLabelType.TotalVolumes, ClusterLabelType.AverageVolumes };
        private static readonly FieldSettingsArray<ClusterLabelType> FieldVisibleVolumes = FieldSettingsBuilder.CreateArray("visibleVolumes", DefaultVisibleVolumes);

        static ClusterVolumesSettings()
        {
            RegisterSectionType<ClusterVolumesSettings>(SectionTypeName);
        }

        public ClusterVolumesSettings()
        {
            SectionType = SectionTypeName;
            FieldVisibleVolumes.AutoResume = true;
        }

        public ClusterLabelType[] VisibleVolumes
        {
            get => GetValue(FieldVisibleVolumes);
            set => SetValue(FieldVisibleVolumes, value);
        }

        public bool HasValues => VisibleVolumes != null && VisibleVolumes.Length > 0;

        public bool IsVisible(ClusterLabelType item)
        {
            return VisibleVolumes.Contains(item);
        }
    }

    #endregion

    #region ViewModels

    /// <summary>
    /// Prefix strings for labels, each ending with a space; FormationTime and AvgVolumes share one
    /// symbol, as do TradesCount and TotalVolumes.
    /// </summary>
    public static class ClusterLabesSymbols
    {
        public static string FormationTime => "Δ ";
        public static string TradesCount => "Σ ";
        public static string PriceRange => "≡ ";
        public static string Intensity => "↙ ";
        public static string AvgVolumes => "Δ ";
        public static string TotalVolumes => "Σ ";
    }

    public class ClusterSettingsViewModel : ExNotifyBase, IHasSettings
    {
        /// <summary>
        /// Registers the localization dictionaries once, before the first instance of this view
        /// model is built.
        /// </summary>
        static ClusterSettingsViewModel()
        {
            LanguageClustersSettingsKeys.Init();
        }

        /// <summary>
        /// The child view models are created once and live as long as this object; SetSettings only
        /// reloads them.
        /// </summary>
        public ClusterCommonSettingsViewModel CommonSettings { get; }
            = new ClusterCommonSettingsViewModel();

        public ClustersFillOptionsSettingsViewModel FillOptionsSettings { get; }
            = new ClustersFillOptionsSettingsViewModel();

        public ClusterLabelsSettingsViewModel LabelsSettings { get; }
            = new ClusterLabelsSettingsViewModel();

        public ClusterVolumesSettingsViewModel VolumesSettings { get; }
            = new ClusterVolumesSettingsViewModel();

        public void SetSettings(CommonSettings settings)
        {
            ArgumentNullException.ThrowIfNull(settings, nameof(settings));

            // The cluster root is read from, or created under, the passed settings, and every
            // child receives that same root and takes its own section from it.
            var model = settings.GetOrCreate<ClusterSettings>();

            CommonSettings.SetSettings(model);
            FillOptionsSettings.SetSettings(model);
            LabelsSettings.SetSettings(model);
            VolumesSettings.SetSettings(model);
        }
    }

    /// <summary>
    /// The setters write to model, so SetSettings must run before any property is set; model is
    /// null until then and the setters dereference it with !.
    /// </summary>
    public class ClusterCommonSettingsViewModel : ExNotifyBase, IHasSettings
    {
        private bool showGridLines;
        private int gridSize;
        private ClusterGridAlignment gridAlignment;
        private ClusterCommonSettings? model;

        public bool ShowGridLines
        {
            get => showGridLines;
            set
            {
                // SetProperty returns false for an unchanged value, so the model write and
                // Save(true) happen only on a real change.
                if (SetProperty(ref showGridLines, value))
                {
                    model!.ShowGridLines = value;
                    model.Save(true);
                }
            }
        }

        public int GridSize
        {
            get => gridSize;
            set
            {
                if (SetProperty(ref gridSize, value))
                {
                    model!.GridSize = value;
                    model.Save(true);
                }
            }
        }

        public ClusterGridAlignment GridAlignment
        {
            get => gridAlignment;
            set
            {
                if (SetProperty(ref gridAlignment, value))
                {
                    model!.GridAlignment = value;
                    model.Save(true);
                }
            }
        }

        public void SetSettings(CommonSettings settings)
        {
            ArgumentNullException.ThrowIfNull(settings, nameof(settings));

            model = settings.GetOrCreate<ClusterCommonSettings>();

            // Writes go to the backing fields rather than the properties, so loading neither
            // writes back nor saves; the notifications below then refresh bindings.
            showGridLines = model.ShowGridLines;
            gridSize = model.GridSize;
            gridAlignment = model.GridAlignment;

            OnPropertyChanged(nameof(ShowGridLines));
            OnPropertyChanged(nameof(GridAlignment));
            OnPropertyChanged(nameof(GridSize));
        }
    }

    /// <summary>
    /// Edits the fill-option list; price entries are kept out of the visible list and appear only
    /// through ShowLevelPrices.
    /// </summary>
    public class ClustersFillOptionsSettingsViewModel : ExNotifyBase, IHasSettings
    {
        private ClusterFillOptionsSettings? model;
        private bool showSingleHistogram;
        private bool showLevelPrices;

        public IEnumerable<ClustersFillOptionsValueViewModel> FillOptions => values;

        public bool ShowSingleHistogram
        {
            get => showSingleHistogram;
            set
            {
                if (SetProperty(ref showSingleHistogram, value))
                {
                    // No direct save here; OnChanged prunes extra histograms for the new mode and
                    // then saves.
                    model!.ShowSingleHistogram = value;

                    OnChanged();
                }
            }
        }

        public bool ShowLevelPrices
        {
            get => showLevelPrices;
            set
            {
                if (SetProperty(ref showLevelPrices, value))
                {
                    // Turning on adds a new Price entry with no histogram and marks it active
                    // after adding it; turning off finds one Price entry with HistogramType None,
                    // deactivates it and removes it. Neither branch touches the visible list.
                    if (value)
                    {
                        var item = CreateFillOptionPrice();

                        model!.Add(item);

                        item.IsActive = true;
                    }
                    else
                    {
                        var item = model!.AvailableValues.FirstOrDefault(x => x.Type == ClusterFillOptionType.Price && x.HistogramType == HistogramType.None);

                        if (item != null)
                        {
                            item.IsActive = false;

                            model.Remove(item);
                        }
                    }

                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Rebuilds the visible list from the model. The CollectionChanged handler is detached
        /// first, so clearing and refilling do not run OnChanged, which would renumber and save in
        /// the middle of loading.
        /// </summary>
        public void SetSettings(CommonSettings settings)
        {
            ArgumentNullException.ThrowIfNull(settings, nameof(settings));

            model = settings.GetOrCreate<ClusterFillOptionsSettings>();

            values.CollectionChanged -= OnCollectionChanged;

            // Old item view models are disposed before the list is cleared, because they are
            // dropped from the collection here.
            values.ForEach(x => x.Dispose());
            values.Clear();

            showSingleHistogram = model.ShowSingleHistogram;
            // Reset first, then set again if any entry has type Price, whatever its histogram
            // type; such entries get no item view model.
            showLevelPrices = false;

            model.AvailableValues.ForEach(x =>
            {
                if (x.Type == ClusterFillOptionType.Price)
                {
                    showLevelPrices = true;

                    return;
                }

                var item = new ClustersFillOptionsValueViewModel();

                item.SetSettings(x);

                // Removing the handler before adding it keeps OnChanged subscribed at most once
                // per item.
                item.Changed -= OnChanged;
                item.Changed += OnChanged;

                values.Add(item);
            });

            values.CollectionChanged += OnCollectionChanged;

            OnPropertyChanged(nameof(ShowSingleHistogram));
            OnPropertyChanged(nameof(ShowLevelPrices));
        }

        /// <summary>
        /// Backing list for FillOptions; its order is the order that DisplayIndex follows after
        /// each OnChanged.
        /// </summary>
        private readonly ObservableCollection<ClustersFillOptionsValueViewModel> values = new ObservableCollection<ClustersFillOptionsValueViewModel>();

        /// <summary>
        /// Reentrancy guard: OnChanged sets HistogramType and DisplayIndex on items, which can
        /// raise Changed again, and those nested calls return at once.
        /// </summary>
        private bool updating;

        private void OnChanged(ClusterFillOptionValueSettings? item = null)
        {
            if (updating)
                return;

            updating = true;

            // In single-histogram mode, entries other than item that have a histogram are cleared,
            // except possibly one. If item itself has a histogram, skip is 0 and every other one
            // is cleared; otherwise skip is 1 and the first in list order is kept. Example: A and
            // B are both LevelMax; with item B, only A is cleared; with no item, B is cleared and
            // A stays.
            if (showSingleHistogram)
            {
                //clear not selected values
                var skip = (item != null && item.HistogramType != HistogramType.None) ? 0 : 1;

                values.Where(x => x.HistogramType != HistogramType.None && x.Model != item)
                      .Skip(skip)
                      .ForEach(x => x.HistogramType = HistogramType.None);
            }

            // Renumbers from 1 in list order, so reordering the list also reorders ActiveValues;
            // three items get 1, 2 and 3.
            for (var i = 0; i < values.Count; i++)
            {
                values[i].DisplayIndex = i + 1;
            }

            model!.Save(true);

            updating = false;
        }

        /// <summary>
        /// Any add, remove, move or reset of the visible list renumbers the entries and saves
        /// through OnChanged.
        /// </summary>
        private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            OnChanged();
        }

        /// <summary>
        /// HistogramType is set to None explicitly because the field default is LevelMax; the
        /// ShowLevelPrices off branch finds this entry by the pair Price and None.
        /// </summary>
        private ClusterFillOptionValueSettings CreateFillOptionPrice()
        {
            return new ClusterFillOptionValueSettings
            {
                Type = ClusterFillOptionType.Price,
                HistogramType = HistogramType.None
            };
        }
    }


    #endregion
}
