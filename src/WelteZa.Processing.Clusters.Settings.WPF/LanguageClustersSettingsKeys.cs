/*
 * Registers the cluster settings localization dictionaries with the current language service and
 * declares the keys used to look up their strings. Init is called from the
 * ClusterSettingsViewModel static constructor, so the dictionaries are registered before that view
 * model is used. Each key is a static field created with LocalizationKey.Create from its own field
 * name.
 */
using WelteZa.Common.Settings;
using WelteZa.UI.Localization;
using WelteZa.UI.Kit;

namespace WelteZa.Processing.Clusters.Settings.WPF
{
    public static class LanguageClustersSettingsKeys
    {
        public static void Init()
        {
            // Uses whatever LanguageService.Current holds at the moment Init runs.
            var service = LanguageService.Current;

            var assembly = typeof(LanguageClustersSettingsKeys).Assembly;
            // Builds a WPF pack-style path "/<assembly name>;component/", so the XAML dictionaries
            // are found among this assembly's resources whichever assembly triggers the load.
            var prefix = "/" + assembly.GetName().Name + ";component/";

            // Registers en-US and then ru-RU; both paths share the prefix and differ only in the
            // culture part of the file name.
            service.Register(prefix + "Localization/ClustersSettings-Lang.en-US.xaml");
            service.Register(prefix + "Localization/ClustersSettings-Lang.ru-RU.xaml");
        }

        #region Tabs

        /// <summary>
        /// nameof passes the field's own name, so renaming a field changes the string given to
        /// LocalizationKey.Create, while code that references the field still compiles.
        /// </summary>
        public static readonly ILocalizationKey ClustersSettingsHeaderKey
            = LocalizationKey.Create(nameof(ClustersSettingsHeaderKey));

        public static readonly ILocalizationKey CommonSettingsHeaderKey
            = LocalizationKey.Create(nameof(CommonSettingsHeaderKey));

        public static readonly ILocalizationKey LabelsAndVolumesHeaderKey
            = LocalizationKey.Create(nameof(LabelsAndVolumesHeaderKey));

        #endregion

        #region PanelFillOptionsViewModel

        public static readonly ILocalizationKey FillOptionSettingsKey
            = LocalizationKey.Create(nameof(FillOptionSettingsKey));

        #endregion

        #region PanelCommonViewModel

        /// <summary>
        /// Keys are grouped in regions named after the view models that show them; the region names
        /// do not affect the key strings.
        /// </summary>
        public static readonly ILocalizationKey GridSizeFromFillOptionsKey
            = LocalizationKey.Create(nameof(GridSizeFromFillOptionsKey));

        public static readonly ILocalizationKey GridAlignmentKey
            = LocalizationKey.Create(nameof(GridAlignmentKey));

        public static readonly ILocalizationKey ShowGridLinesFromFillOptionsKey
            = LocalizationKey.Create(nameof(ShowGridLinesFromFillOptionsKey));

        public static readonly ILocalizationKey ShowSingleHistogramFromFillOptionsKey
            = LocalizationKey.Create(nameof(ShowSingleHistogramFromFillOptionsKey));

        public static readonly ILocalizationKey ShowLevelPricesFromFillOptionsKey
            = LocalizationKey.Create(nameof(ShowLevelPricesFromFillOptionsKey));

        public static readonly ILocalizationKey UseDragDropFromFillOptionsKey
            = LocalizationKey.Create(nameof(UseDragDropFromFillOptionsKey));

        #endregion

        #region ClusterLabelsSettingsViewModel

        public static readonly ILocalizationKey FormationTimeLabelFromLabelsKey
            = LocalizationKey.Create(nameof(FormationTimeLabelFromLabelsKey));

        public static readonly ILocalizationKey TradesCountLabelFromLabelsKey
            = LocalizationKey.Create(nameof(TradesCountLabelFromLabelsKey));

        public static readonly ILocalizationKey PriceRangeLabelFromLabelsKey
            = LocalizationKey.Create(nameof(PriceRangeLabelFromLabelsKey));

        public static readonly ILocalizationKey IntensityLabelFromLabelsKey
            = LocalizationKey.Create(nameof(IntensityLabelFromLabelsKey));

        #endregion

        #region ClusterVolumesSettingsViewModel

        public static readonly ILocalizationKey TotalVolumesFromVolumeSettingsKey
            = LocalizationKey.Create(nameof(TotalVolumesFromVolumeSettingsKey));

        public static readonly ILocalizationKey AveragelVolumesFromVolumeSettingsKey
            = LocalizationKey.Create(nameof(AveragelVolumesFromVolumeSettingsKey));

        public static readonly ILocalizationKey BuyVolumesFromVolumeSettingsKey
            = LocalizationKey.Create(nameof(BuyVolumesFromVolumeSettingsKey));

        public static readonly ILocalizationKey SellVolumesFromVolumeSettingsKey
            = LocalizationKey.Create(nameof(SellVolumesFromVolumeSettingsKey));

        public static readonly ILocalizationKey DeltaVolumesFromVolumeSettingsKey
            = LocalizationKey.Create(nameof(DeltaVolumesFromVolumeSettingsKey));

        #endregion

        #region PanelFillOptionsValueViewModel

        public static readonly ILocalizationKey ColumnNameKey
            = LocalizationKey.Create(nameof(ColumnNameKey));


        #endregion
    }
}
