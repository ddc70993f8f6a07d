/*
 * Exposes a TradesSettings model as bindable properties. Each setter writes through to the model,
 * saves it at once and raises a change notification, and does nothing when the value is unchanged.
 * The volume thresholds stay ordered as small, then middle, then large. The percent and chart
 * scale setters ignore values outside their ranges. A newly created model gets its defaults from
 * the instrument's security once both the model and the instrument are known. Those defaults are
 * applied once, whichever of SetSettings and OnInstrumentChanged comes last.
 */
using System.Diagnostics.CodeAnalysis;
using WelteZa.Common.Settings;
using WelteZa.Connectors.Manager.WPF;
using WelteZa.UI.Localization;

namespace WelteZa.Components.Trades
{
    public class TradesSettingsViewModel : InstrumentViewModel, IHasSettings
    {
       #region Constructors

        /// <summary>
        /// Runs once, before the type is first used, so the localization keys named in the
        /// attributes are registered before any instance exists.
        /// </summary>
        static TradesSettingsViewModel()
        {
            LanguageTradesSettingsKeys.Init();
        }

        #endregion

        /// <summary>
        /// Null until SetSettings runs. Every settings property reads and writes through it, so
        /// SetSettings must come before any binding touches them.
        /// </summary>
        private TradesSettings model;
        /// <summary>
        /// Taken from the security's minimum quantity in OnInstrumentChanged and exposed for
        /// binding; the SmallItemValue setter does not compare against it.
        /// </summary>
        private decimal minSmallItemValue;
        /// <summary>
        /// Taken from the security in OnInstrumentChanged. InitializeSettings copies it into
        /// DecimalPlaces as the default for a new model.
        /// </summary>
        private int decimalPlacesMaxValue;
        /// <summary>
        /// Starts true, so a loaded model is never overwritten with defaults. SetSettings clears it
        /// only for a new model, and InitializeSettings sets it back after applying the defaults
        /// once.
        /// </summary>
        private bool settingsInitialized = true;

        #region ITradesSettings Members

        /// <WelteZaUACategory>
        ///     <LanguageCategory>Trades.Settings.Translate.Category.Segregation</LanguageCategory>
        /// </WelteZaUACategory>
        /// <WelteZaUADescription>
        ///     <LanguageDescription>Trades.Settings.Translate.Description.Segregation</LanguageDescription>
        /// </WelteZaUADescription>

        [WelteZaUA(Signature = "Trades.Settings.1", 
                    DisplayRes = "Trades.Settings.Translate.Display.Segregation", 
                    OrderIndex = 100)]
        public bool UseSegregation
        {
            get { return model.UseSegregation; }
            set
            {
                // The comparison keeps an unchanged value from triggering a save or a
                // notification; every real change is saved immediately.
                if (model.UseSegregation != value)
                {
                    model.UseSegregation = value;
                    model.Save();
                    OnPropertyChanged("UseSegregation");
                }
            }
        }

        /// <WelteZaUACategory>
        ///     <LanguageCategory>Trades.Settings.Translate.Category.Volumes</LanguageCategory>
        /// </WelteZaUACategory>
        /// <WelteZaUADescription>
        ///     <LanguageDescription>Trades.Settings.Translate.Description.SmallItemValue</LanguageDescription>
        /// </WelteZaUADescription>
        [WelteZaUA(Signature = "Trades.Settings.2",
          DisplayRes = "Trades.Settings.Translate.Display.SmallItemValue",
          OrderIndex = 210)]
        public decimal SmallItemValue
        {
            get { return model.SmallItemValue; }
            set
            {
                // Any value is accepted here. Raising it above the middle or large threshold
                // pushes those up through VolumesValidation, before the save, so all adjusted
                // values are saved together.
                if (model.SmallItemValue != value)
                {
                    model.SmallItemValue = value;
                    VolumesValidation();
                    model.Save();
                    OnPropertyChanged("SmallItemValue");
                }
            }
        }

       /// <summary>
       /// Not stored in the settings model, so it is neither saved nor restored by SetSettings.
       /// </summary>
       public decimal MinSmallItemValue
        {
            get { return minSmallItemValue; }
            set { SetProperty(ref minSmallItemValue, value); }
        }

        /// <WelteZaUACategory>
        ///     <LanguageCategory>Trades.Settings.Translate.Category.Volumes</LanguageCategory>
        /// </WelteZaUACategory>
        /// <WelteZaUADescription>
        ///     <LanguageDescription>Trades.Settings.Translate.Description.MiddleItemValue</LanguageDescription>
        /// </WelteZaUADescription>
        [WelteZaUA(Signature = "Trades.Settings.3",
          DisplayRes = "Trades.Settings.Translate.Display.MiddleItemValue",
          OrderIndex = 220)]
        public decimal MiddleItemValue
        {
            get { return model.MiddleItemValue; }
            set
            {
                // A value below the small threshold is silently ignored. A value above the large
                // threshold raises large to match: with small 1 and large 10, setting 15 makes
                // large 15, and setting 0.5 changes nothing.
                if (model.MiddleItemValue != value && value >= model.SmallItemValue)
                {
                    model.MiddleItemValue = value;
                    VolumesValidation();
                    model.Save();
                    OnPropertyChanged("MiddleItemValue");
                }
            }
        }

        /// <WelteZaUACategory>
        ///     <LanguageCategory>Trades.Settings.Translate.Category.Volumes</LanguageCategory>
        /// </WelteZaUACategory>
        /// <WelteZaUADescription>
        ///     <LanguageDescription>Trades.Settings.Translate.Description.LargeItemValue</LanguageDescription>
        /// </WelteZaUADescription>
        [WelteZaUA(Signature = "Trades.Settings.4",
          DisplayRes = "Trades.Settings.Translate.Display.LargeItemValue",
          OrderIndex = 230)]
        public decimal LargeItemValue
        {
            get { return model.LargeItemValue; }
            set
            {
                // A value below the middle threshold is ignored. Since small does not exceed
                // middle, the accepted value already keeps the order, and VolumesValidation leaves
                // everything as it is.
                if (model.LargeItemValue != value && value >= model.MiddleItemValue)
                {
                    model.LargeItemValue = value;
                    VolumesValidation();
                    model.Save();
                    OnPropertyChanged("LargeItemValue");
                }
            }
        }

        /// <WelteZaUACategory>
        ///     <LanguageCategory>Trades.Settings.Translate.Category.Radius</LanguageCategory>
        /// </WelteZaUACategory>
        /// <WelteZaUADescription>
        ///     <LanguageDescription>Trades.Settings.Translate.Description.RadiusSmall</LanguageDescription>
        /// </WelteZaUADescription>
        [WelteZaUA(Signature = "Trades.Settings.5",
          DisplayRes = "Trades.Settings.Translate.Display.RadiusSmall",
          OrderIndex = 310)]
        public float SmallRadius
        {
            get { return model.SmallRadius; }
            set
            {
                // No range check: any float that differs from the stored one is saved.
                if (model.SmallRadius != value)
                {
                    model.SmallRadius = value;
                    model.Save();
                    OnPropertyChanged("SmallRadius");
                }
            }
        }

        /// <WelteZaUACategory>
        ///     <LanguageCategory>Trades.Settings.Translate.Category.Radius</LanguageCategory>
        /// </WelteZaUACategory>
        /// <WelteZaUADescription>
        ///     <LanguageDescription>Trades.Settings.Translate.Description.RadiusMiddle</LanguageDescription>
        /// </WelteZaUADescription>
        [WelteZaUA(Signature = "Trades.Settings.6",
          DisplayRes = "Trades.Settings.Translate.Display.RadiusMiddle",
          OrderIndex = 320)]
        public float MiddleRadius
        {
            get { return model.MiddleRadius; }
            set
            {
                if (model.MiddleRadius != value)
                {
                    model.MiddleRadius = value;
                    model.Save();
                    OnPropertyChanged("MiddleRadius");
                }
            }
        }

        /// <WelteZaUACategory>
        ///     <LanguageCategory>Trades.Settings.Translate.Category.Radius</LanguageCategory>
        /// </WelteZaUACategory>
        /// <WelteZaUADescription>
        ///     <LanguageDescription>Trades.Settings.Translate.Description.RadiusLarge</LanguageDescription>
        /// </WelteZaUADescription>
        [WelteZaUA(Signature = "Trades.Settings.7",
          DisplayRes = "Trades.Settings.Translate.Display.RadiusLarge",
          OrderIndex = 330)]
        public float LargeRadius
        {
            get { return model.LargeRadius; }
            set
            {
                if (model.LargeRadius != value)
                {
                    model.LargeRadius = value;
                    model.Save();
                    OnPropertyChanged("LargeRadius");
                }
            }
        }

        /// <WelteZaUACategory>
        ///     <LanguageCategory>Trades.Settings.Translate.Category.DecimalPlaces</LanguageCategory>
        /// </WelteZaUACategory>
        /// <WelteZaUADescription>
        ///     <LanguageDescription>Trades.Settings.Translate.Description.DecimalPlaces</LanguageDescription>
        /// </WelteZaUADescription>
        [WelteZaUA(Signature = "Trades.Settings.8",
          DisplayRes = "Trades.Settings.Translate.Display.DecimalPlaces",
          OrderIndex = 340)]
        public int DecimalPlaces
        {
            get { return model.DecimalPlaces; }
            set
            {
                // Not checked against DecimalPlacesMaxValue here, so any differing integer is
                // saved.
                if (model.DecimalPlaces != value)
                {
                    model.DecimalPlaces = value;
                    model.Save();
                    OnPropertyChanged("DecimalPlaces");
                }
            }
        }

        public int DecimalPlacesMaxValue
        {
            get { return decimalPlacesMaxValue; }
            set { SetProperty(ref decimalPlacesMaxValue, value); }
        }


        /// <WelteZaUACategory>
        ///     <LanguageCategory>Trades.Settings.Translate.Category.ConnectorLine</LanguageCategory>
        /// </WelteZaUACategory>
        /// <WelteZaUADescription>
        ///     <LanguageDescription>Trades.Settings.Translate.Description.ShowConnectorLine</LanguageDescription>
        /// </WelteZaUADescription>
        [WelteZaUA(Signature = "Trades.Settings.12",
          DisplayRes = "Trades.Settings.Translate.Display.ShowConnectorLine",
          OrderIndex = 410)]
        public bool ShowConnectorLine
        {
            get { return model.ShowConnectorLine; }
            set
            {
                if (model.ShowConnectorLine != value)
                {
                    model.ShowConnectorLine = value;
                    model.Save();
                    OnPropertyChanged("ShowConnectorLine");
                }
            }
        }

        /// <WelteZaUACategory>
        ///     <LanguageCategory>Trades.Settings.Translate.Category.TotalQuantities</LanguageCategory>
        /// </WelteZaUACategory>
        /// <WelteZaUADescription>
        ///     <LanguageDescription>Trades.Settings.Translate.Description.ShowTotalQuantities</LanguageDescription>
        /// </WelteZaUADescription>
        [WelteZaUA(Signature = "Trades.Settings.13",
          DisplayRes = "Trades.Settings.Translate.Display.ShowTotalQuantities",
          OrderIndex = 510)]
        public bool ShowTotalQuantities
        {
            get { return model.ShowTotalQuantities; }
            set
            {
                if (model.ShowTotalQuantities != value)
                {
                    model.ShowTotalQuantities = value;
                    model.Save();
                    OnPropertyChanged("ShowTotalQuantities");
                }
            }
        }

        /// <WelteZaUACategory>
        ///     <LanguageCategory>Trades.Settings.Translate.Category.TotalQuantities</LanguageCategory>
        /// </WelteZaUACategory>
        /// <WelteZaUADescription>
        ///     <LanguageDescription>Trades.Settings.Translate.Description.ShowAgregateQuantities</LanguageDescription>
        /// </WelteZaUADescription>
        [WelteZaUA(Signature = "Trades.Settings.14",
          DisplayRes = "Trades.Settings.Translate.Display.ShowAgregateQuantities",
          OrderIndex = 520)]
        public bool ShowAgregateQuantities
        {
            get { return model.ShowAgregateQuantities; }
            set
            {
                if (model.ShowAgregateQuantities != value)
                {
                    model.ShowAgregateQuantities = value;
                    model.Save();
                    OnPropertyChanged("ShowAgregateQuantities");
                }
            }
        }

        /// <WelteZaUACategory>
        ///     <LanguageCategory>Trades.Settings.Translate.Category.IndicationOfTotal</LanguageCategory>
        /// </WelteZaUACategory>
        /// <WelteZaUADescription>
        ///     <LanguageDescription>Trades.Settings.Translate.Description.ShowCumulativeVolumeIndicator</LanguageDescription>
        /// </WelteZaUADescription>
        [WelteZaUA(Signature = "Trades.Settings.15",
          DisplayRes = "Trades.Settings.Translate.Display.ShowCumulativeVolumeIndicator",
          OrderIndex = 610)]
        public bool ShowCumulativeVolumeIndicator
        {
            get { return model.ShowCumulativeVolumeIndicator; }
            set
            {
                if (model.ShowCumulativeVolumeIndicator != value)
                {
                    model.ShowCumulativeVolumeIndicator = value;
                    model.Save();
                    OnPropertyChanged("ShowCumulativeVolumeIndicator");
                }
            }
        }

        /// <WelteZaUACategory>
        ///     <LanguageCategory>Trades.Settings.Translate.Category.IndicationOfTotal</LanguageCategory>
        /// </WelteZaUACategory>
        /// <WelteZaUADescription>
        ///     <LanguageDescription>Trades.Settings.Translate.Description.CumulativeVolumePercent</LanguageDescription>
        /// </WelteZaUADescription>
        [WelteZaUA(Signature = "Trades.Settings.16",
          DisplayRes = "Trades.Settings.Translate.Display.CumulativeVolumePercent",
          OrderIndex = 620)]
        public int CumulativeVolumePercent
        {
            get { return model.CumulativeVolumePercent; }
            set
            {
                // Only 1 to 100 inclusive is accepted. A value such as 0 or 101 leaves the model
                // unchanged, with no save and no notification.
                if (model.CumulativeVolumePercent != value && value > 0 && value <= 100)
                {
                    model.CumulativeVolumePercent = value;
                    model.Save();
                    OnPropertyChanged("CumulativeVolumePercent");
                }
            }
        }

        /// <WelteZaUACategory>
        ///     <LanguageCategory>Trades.Settings.Translate.Category.ChartSpread</LanguageCategory>
        /// </WelteZaUACategory>
        /// <WelteZaUADescription>
        ///     <LanguageDescription>Trades.Settings.Translate.Description.EnableSpreadChart</LanguageDescription>
        /// </WelteZaUADescription>
        [WelteZaUA(Signature = "Trades.Settings.17",
          DisplayRes = "Trades.Settings.Translate.Display.EnableSpreadChart",
          OrderIndex = 710)]
        public bool EnableSpreadChart
        {
            get { return model.EnableSpreadChart; }
            set
            {
                if (model.EnableSpreadChart != value)
                {
                    model.EnableSpreadChart = value;
                    model.Save();
                    OnPropertyChanged("EnableSpreadChart");
                }
            }
        }

        /// <WelteZaUACategory>
        ///     <LanguageCategory>Trades.Settings.Translate.Category.ChartSpread</LanguageCategory>
        /// </WelteZaUACategory>
        /// <WelteZaUADescription>
        ///     <LanguageDescription>Trades.Settings.Translate.Description.ChartScale</LanguageDescription>
        /// </WelteZaUADescription>
        [WelteZaUA(Signature = "Trades.Settings.18",
          DisplayRes = "Trades.Settings.Translate.Display.ChartScale",
          OrderIndex = 720)]
        public int ChartScale
        {
            get { return model.ChartScale; }
            set
            {
                // Accepted only from 5 to 15 inclusive. The range test comes first, so an
                // out-of-range value is dropped before the model is even read.
                if (value >= 5 && value <= 15 && model.ChartScale != value)
                {
                    model.ChartScale = value;
                    model.Save();
                    OnPropertyChanged("ChartScale");
                }
            }
        }

        #endregion

        #region IHasSettings Members

        /// <summary>
        /// Loads or creates the settings section. For a new model it clears settingsInitialized and
        /// applies the defaults right away if an instrument is already set. Otherwise the defaults
        /// wait for OnInstrumentChanged. After that, every settings property is announced as
        /// changed, so bindings reread from the new model; any new settings property needs its own
        /// line in this list.
        /// </summary>
        public void SetSettings(CommonSettings section)
        {
            model = section.GetOrCreate<TradesSettings>();
            if (model.IsNew)
            {
                settingsInitialized = false;
                if (InstrumentKey != null)
                    InitializeSettings(InstrumentKey.GetSecurity());
            }
            // Raised even when nothing changed, because the model object itself may have been
            // replaced.
            OnPropertyChanged("UseSegregation");
            OnPropertyChanged("SmallItemValue");
            OnPropertyChanged("MiddleItemValue");
            OnPropertyChanged("LargeItemValue");
            OnPropertyChanged("SmallRadius");
            OnPropertyChanged("MiddleRadius");
            OnPropertyChanged("LargeRadius");
            OnPropertyChanged("DecimalPlaces");
            OnPropertyChanged("ShowConnectorLine");
            OnPropertyChanged("ShowTotalQuantities");
            OnPropertyChanged("ShowAgregateQuantities");
            OnPropertyChanged("ShowCumulativeVolumeIndicator");
            OnPropertyChanged("CumulativeVolumePercent");
            OnPropertyChanged("EnableSpreadChart");
            OnPropertyChanged("ChartScale");
        }

        #endregion

        /// <summary>
        /// The limits are set before InitializeSettings, because it copies DecimalPlacesMaxValue
        /// into DecimalPlaces. Reversed, a new model would take the previous instrument's limit.
        /// </summary>
        protected override void OnInstrumentChanged(Connectors.Common.IInstrumentKey key)
        {
            base.OnInstrumentChanged(key);
            var security = key.GetSecurity();
            DecimalPlacesMaxValue = security.GetMaxDecimalDigits();
            MinSmallItemValue = security.Quantity.Minimum;
            InitializeSettings(security);
        }

        /// <summary>
        /// Acts only on a model flagged as new and not yet initialized, and only once. It goes
        /// through the property setters, so the defaults are saved and announced. The
        /// SmallItemValue setter also runs VolumesValidation, which can raise the middle and large
        /// thresholds to the security's minimum quantity.
        /// </summary>
        private void InitializeSettings(Connectors.Common.ISecurity security)
        {
            if (!settingsInitialized && model != null)
            {
                DecimalPlaces = DecimalPlacesMaxValue;                
                SmallItemValue = security.Quantity.Minimum;
                settingsInitialized = true;
            }
        }

        /// <summary>
        /// Pushes thresholds upward only, never down. Middle is fixed before large, so large is
        /// compared against the new middle: small 12 with middle 5 and large 10 gives middle 12,
        /// then large 12. It changes the model without saving, so each caller saves afterwards.
        /// </summary>
        private void VolumesValidation()
        {
            if (model.MiddleItemValue < model.SmallItemValue)
            {
                model.MiddleItemValue = model.SmallItemValue;
                OnPropertyChanged("MiddleItemValue");
            }
            if (model.LargeItemValue < model.MiddleItemValue)
            {
                model.LargeItemValue = model.MiddleItemValue;
                OnPropertyChanged("LargeItemValue");
            }
        }
    }
}
