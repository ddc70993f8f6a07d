/*
 * Keeps a list of lot rows for the current instrument, built from that instrument's stored
 * settings, and reports the base amount of the selected row to subscribers. An instrument change
 * feeds the balance and range services, reads the security and settings, and then tries to build
 * the rows. The range service's first minimum lot tries again, because empty settings can only get
 * default rows once a minimum lot is known. Selecting a row marks it active, and amount changes
 * from the active row go through the same callback. Maximum buy and sell values are applied only
 * after the rows are built.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using WelteZa.Common;
using WelteZa.Common.Settings;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager.WPF;
using WelteZa.UI.Kit;

namespace WelteZa.Components.PnlWidget
{
    public class LotWidgetViewModel : InstrumentViewModel
    {
        /// <summary>
        /// Null until the first instrument change, so until then TryInitialize returns at once.
        /// </summary>
        private LotWidgetSettings lotWidgetSettings;
        private ISecurity security;

        private readonly LotCalculationService calculationService;
        private readonly LotRangeService lotRangeService;

        /// <summary>
        /// Passes the selected row's BaseActive to the callbacks registered through
        /// SubscribeSelectedLot.
        /// </summary>
        private readonly DisposableAction<decimal> actionSelectedLot;
        private LotWidgetRowViewModel selectedOrderVolumeRow;

        private string baseActive;
        private string quoteActive;

        private bool isInitialized;
        private ExchangeType accountType;

        private bool isShowSwitch;

        /// <summary>
        /// Stays null until the range service first reports a minimum lot; MinLotChanged treats
        /// that null as "first event".
        /// </summary>
        private decimal? minLot;
        private decimal? maxBuy;
        private decimal? maxSell;
        private decimal leverage;

        public LotWidgetViewModel()
        {
            lotRangeService = new LotRangeService();
            actionSelectedLot = new DisposableAction<decimal>();

            leverage = 1;

            // A new GUID per instance, so two widgets never share this group name.
            GroupNameDeposit = Guid.NewGuid().ToString();

            // The range service and its three subscriptions are disposed together with this view
            // model.
            AttachDispose(lotRangeService);
            AttachDispose(lotRangeService.SubscribeMaxLotChanged(MaxLotChangedHanlder));
            AttachDispose(lotRangeService.SubscribeLeverageChanged(LeverageChangedHandler));
            AttachDispose(lotRangeService.SubscribeMinLotChanged(MinLotChanged));

            OrderVolumeRows = new ObservableCollection<LotWidgetRowViewModel>();

            ShowLotWidgetCommand = new DelegateCommand(UpdateLotWidgetItems);

            AttachDispose(BalanceViewModel = new UserBalanceViewModel());

            // Built from the range service's market data, so lotRangeService has to be created
            // before this line.
            calculationService = new LotCalculationService(lotRangeService.MarketData);
        }

        public ObservableCollection<LotWidgetRowViewModel> OrderVolumeRows
        {
            get;
        }

        public UserBalanceViewModel BalanceViewModel
        {
            get;
        }

        public string BaseActive
        {
            get => baseActive;
            set => SetProperty(ref baseActive, value);
        }

        /// <summary>
        /// The flag lives in the calculation service, and IsQuoteDeposit reads the same flag
        /// inverted. Setting it pushes the known minimum lot to every row again, and does nothing
        /// to the rows while MinLot is still null.
        /// </summary>
        public bool IsBaseDeposit
        {
            get => calculationService.IsBaseDeposit;
            set
            {
                calculationService.IsBaseDeposit = value;
                UpdateLotWidgetItems();

                OnPropertyChanged();
            }
        }

        public string QuoteActive
        {
            get => quoteActive;
            set => SetProperty(ref quoteActive, value);
        }

        public bool IsQuoteDeposit
        {
            get => !calculationService.IsBaseDeposit;
            set
            {
                calculationService.IsBaseDeposit = !value;
                UpdateLotWidgetItems();

                OnPropertyChanged();
            }
        }

        public ExchangeType AccountType
        {
            get => accountType;
            set => SetProperty(ref accountType, value);
        }

        public decimal Leverage
        {
            get { return leverage; }
            set { SetProperty(ref leverage, value); }
        }

        public bool IsShowSwitch
        {
            get { return isShowSwitch; }
            set { SetProperty(ref isShowSwitch, value); }
        }

        public bool IsInitialized
        {
            get => isInitialized;
            set => SetProperty(ref isInitialized, value);
        }

        public string GroupNameDeposit
        {
            get;
        }

        public LotWidgetRowViewModel SelectedOrderVolumeRow
        {
            get => selectedOrderVolumeRow;
            set
            {
                // The old row is deactivated before the new one is activated, so at most one row
                // is left active.
                if (selectedOrderVolumeRow != null)
                    selectedOrderVolumeRow.IsActive = false;

                if (value != null)
                    value.IsActive = true;

                // Subscribers hear only about a real change to a row; reselecting the same row and
                // setting null are silent.
                if (SetProperty(ref selectedOrderVolumeRow, value) && value != null)
                    actionSelectedLot.Invoke(selectedOrderVolumeRow.BaseActive);
            }
        }

        public decimal? MinLot
        {
            get => minLot;
            set => SetProperty(ref minLot, value);
        }

        public decimal? MaxBuy
        {
            get => maxBuy;
            set => SetProperty(ref maxBuy, value);
        }

        public decimal? MaxSell
        {
            get => maxSell;
            set => SetProperty(ref maxSell, value);
        }

        public ICommand ShowLotWidgetCommand
        {
            get;
        }

        public void SubscribeSelectedLot(Action<decimal> callback)
        {
            actionSelectedLot.Attach(callback);
        }

        /// <summary>
        /// An index out of range is ignored. A row that is already active is skipped, so
        /// subscribers get no repeated value.
        /// </summary>
        public void SetByIndex(int index)
        {
            if (index >= 0 && OrderVolumeRows.Count > index)
            {
                var itemToSelect = OrderVolumeRows[index];
                if (!itemToSelect.IsActive)
                    SelectedOrderVolumeRow = itemToSelect;
            }
        }

        protected override void OnInstrumentChanged(IInstrumentKey instrumentKey)
        {
            base.OnInstrumentChanged(instrumentKey);

            BalanceViewModel.SetInstrumentKey(instrumentKey);
            lotRangeService.SetInstrumentKey(instrumentKey);

            // The switch is shown only for SpotSmartX instruments.
            IsShowSwitch = instrumentKey.MarketKey.Exchange == ExchangeType.SpotSmartX;
            AccountType = instrumentKey.MarketKey.Exchange;

            security = instrumentKey.GetSecurity();
            BaseActive = security.BaseActive;
            QuoteActive = security.QuoteActive;

            // Runs after BaseActive and QuoteActive are taken from the same security.
            calculationService.Initialize(InstrumentKey, security);

            lotWidgetSettings = CommonSettings.Default<LotWidgetSettingsStorage>().GetOrCreate(instrumentKey);

            TryInitialize();
        }

        private void TryInitialize()
        {
            // Needs a security, settings and no earlier build. After the first build, later
            // instrument changes leave the existing rows as they are.
            if (IsInitialized || security == null || lotWidgetSettings == null)
                return;

            // With no stored items, default rows are made from the minimum lot. If that is not
            // known yet, this returns and MinLotChanged calls again.
            if (lotWidgetSettings.Count == 0)
            {
                if (!MinLot.HasValue)
                    return;
                
                lotWidgetSettings.CreateDefaultItems(minLot.Value);
                lotWidgetSettings.Save(true);
            }

            Dispatch(() =>
            {
                int i = 0;
                foreach (var itemSettings in lotWidgetSettings.Items)
                {
                    // Row labels count from 1: the first item gets "1", the second "2".
                    var vm = new LotWidgetRowViewModel(calculationService, itemSettings, security, (++i).ToString());
                    // Rows start from the security's quantity minimum; UpdateLotWidgetItems later
                    // replaces this with MinLot.
                    vm.UpdateMinLot(security.Quantity.Minimum);
                    vm.PropertyChanged += LotItemPropertyChanged;
                    OrderVolumeRows.Add(vm);

                    // If several stored items are active, each one is selected in turn and the
                    // last one stays selected.
                    if (itemSettings.IsActive)
                        SelectedOrderVolumeRow = vm;
                }

                IsInitialized = true;
            });
        }

        /// <summary>
        /// Only the active row counts. A new BaseActive goes to subscribers, and a row that turns
        /// active on its own becomes the selected row.
        /// </summary>
        private void LotItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender is LotWidgetRowViewModel orderVolume && orderVolume.IsActive)
            {
                if (e.PropertyName == nameof(orderVolume.BaseActive))
                {
                    actionSelectedLot.Invoke(orderVolume.BaseActive);
                }
                else if (e.PropertyName == nameof(orderVolume.IsActive))
                {
                    if (!ReferenceEquals(selectedOrderVolumeRow, orderVolume))
                        SelectedOrderVolumeRow = orderVolume;
                }
            }
        }

        private void UpdateLotWidgetItems()
        {
            // Skipped while the minimum lot is unknown.
            if (MinLot != null)
                OrderVolumeRows.ForEach(x => x.UpdateMinLot((decimal)MinLot));
        }

        private void MaxLotChangedHanlder(MaxLot maxLot)
        {
            // Values that arrive before the rows are built are dropped rather than stored.
            if (isInitialized)
            {
                Dispatch(() =>
                {
                    MaxBuy = maxLot.MaxBuy;
                    MaxSell = maxLot.MaxSell;
                });
            }
        }

        private void LeverageChangedHandler(decimal leverage)
        {
            // Set straight away, not dispatched like the maximum values.
            Leverage = leverage;
        }

        /// <summary>
        /// Only the first minimum lot starts initialization; later ones only update MinLot. It comes
        /// from the connector's thread, so initialization runs on the dispatcher, as the instrument
        /// change does, and one build stops the other.
        /// </summary>
        private void MinLotChanged(decimal minLot)
        {
            var isFirstEventMinLot = MinLot == null;

            // Every event updates MinLot, but only the first one starts initialization.
            MinLot = minLot;
            if (isFirstEventMinLot)
            {
                Dispatch(TryInitialize);
            }
        }
    }
}
