/*
 * Edits an intensity bot's settings in a tool window through a buffer. Reset copies the model's
 * values into private fields, each setter compares the buffer with the model to drive IsChanged
 * and the Apply command, and ApplyChanges writes the buffer back before the model is saved. Market
 * data from the instrument's book ticker, security and position only marks a timer; its tick
 * refreshes the bound market properties, fills an empty commission and rechecks the grid step
 * against a commission-based minimum. The window's Closed event disposes the view model, which
 * ends these subscriptions and the timer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System;
using WelteZa.Common;
using WelteZa.UI.Kit;
using WelteZa.UI.Localization;
using WelteZa.Connectors.Common;

namespace WelteZa.Connectors.TradingBots
{
    #region IntensityBotSettingsViewModel

    /// <summary>
    /// View model for the intensity bot dialog. It follows the grid dialog pattern with a single
    /// grid step and quantity.
    /// </summary>
    internal class IntensityBotSettingsViewModel : ExNotifyBase, IHostVisual<ExToolWindow>
    {
        /// <summary>
        /// Market handlers only call SetUpdated; the work is done in OnUpdateTimer, set as this
        /// timer's callback in the constructor.
        /// </summary>
        readonly ExUpdateTimer updateTimer = new ExUpdateTimer(250);
        readonly SettingsStepSuggestionCommand gridStepSuggestionCommand;
        readonly DelegateCommand changesApplyCommand;
        readonly DelegateCommand changesCancelCommand;

        ExToolWindow window;
        IntensityBotSettings model;
        bool isChanged;
        int displayIndex;
        string name;
        IInstrumentKey instrumentKey;
        decimal initQuantity;
        decimal commissionRate;
        decimal gridQuantity;
        int gridStep;
        decimal gridStepIncrementMin;
        decimal highestStopPrice;
        decimal lowestStopPrice;
        /// <summary>
        /// Holds the three market subscriptions; replaced on each SetSettings and disposed with the
        /// view model.
        /// </summary>
        IDisposable token;
        IBookTicker bookTicker;
        IUserPosition userPosition;
        ISecurity security;
        string message;

        internal IntensityBotSettingsViewModel()
        {
            changesApplyCommand = new DelegateCommand(ChangesApplyHandler, () => isChanged);
            // Cancel only closes the window; the model is untouched because edits live in the
            // buffer fields until ApplyChanges.
            changesCancelCommand = new DelegateCommand(() => this.window.Close());

            // The suggestion goes through the GridStep setter, so it is tracked as an edit.
            gridStepSuggestionCommand = new SettingsStepSuggestionCommand(x => GridStep = x);

            updateTimer.SetOnTimer(OnUpdateTimer);
        }

        public ICommand ChangesApplyCommand => changesApplyCommand;
        public ICommand ChangesCancelCommand => changesCancelCommand;

        public ICommand GridStepSuggestionCommand => gridStepSuggestionCommand;

        public IInstrumentKey InstrumentKey => instrumentKey;

        public IBookTicker BookTicker => bookTicker;
        public IUserPosition UserPosition => userPosition;

        public string Message
        {
            get => message;
            private set => SetProperty(ref message, value, nameof(Message));
        }

        public bool IsChanged
        {
            get => isChanged;
            // Also raises CanExecuteChanged so the Apply command enables or disables with the edit
            // state.
            private set => SetProperty(ref isChanged, value, changesApplyCommand.RaiseCanExecuteChanged, nameof(IsChanged));
        }

        public int DisplayIndex
        {
            get => displayIndex;
            set => SetProperty(ref displayIndex, value, CheckChanges, nameof(DisplayIndex));
        }
        public string Name
        {
            get => name;
            set => SetProperty(ref name, value, CheckChanges, nameof(Name));
        }
        public decimal InitQuantity
        {
            get => initQuantity;
            set => SetProperty(ref initQuantity, value, CheckChanges, nameof(InitQuantity));
        }
        public decimal GridQuantity
        {
            get => gridQuantity;
            set => SetProperty(ref gridQuantity, value, CheckChanges, nameof(GridQuantity));
        }
        public int GridStep
        {
            get => gridStep;
            set => SetProperty(ref gridStep, value, CheckChanges, nameof(GridStep));
        }
        /// <summary>
        /// Recomputed on each read. CheckChanges raises its notification.
        /// </summary>
        public decimal GridStepIncrement => instrumentKey.StepToIncrement(gridStep);
        public decimal GridStepIncrementMin => gridStepIncrementMin;
        public decimal HighestStopPrice
        {
            get => highestStopPrice;
            set => SetProperty(ref highestStopPrice, value, CheckChanges, nameof(HighestStopPrice));
        }
        public decimal LowestStopPrice
        {
            get => lowestStopPrice;
            set => SetProperty(ref lowestStopPrice, value, CheckChanges, nameof(LowestStopPrice));
        }
        public decimal CommissionRate
        {
            get => commissionRate;
            set => SetProperty(ref commissionRate, value, CheckChanges, nameof(CommissionRate));
        }

        void IHostVisual<ExToolWindow>.AttachControl(ExToolWindow control)
        {
            window = control;
            // Every close, including the one after Apply or Cancel, disposes this view model.
            window.Closed += (s, a) => Dispose();
        }

        public override sealed void Dispose()
        {
            token?.Dispose();
            updateTimer.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Reset must run first because it sets instrumentKey, which the market sources below
        /// depend on.
        /// </summary>
        internal IDisposable SetSettings(IntensityBotSettings model)
        {
            this.model = model;
            Reset();

            bookTicker = instrumentKey.GetBookTicker();
            userPosition = instrumentKey.GetUserPosition();
            security = instrumentKey.GetSecurity();

            // A second SetSettings disposes the previous subscriptions before subscribing to the
            // new instrument's sources.
            token?.Dispose();
            // The token is reusable, so disposing it ends the current subscriptions without
            // refusing later Attach calls.
            token = bookTicker.Changed(x => updateTimer.SetUpdated()).ToToken(true)
            .Attach(security.Changed(x => updateTimer.SetUpdated()))
            .Attach(userPosition.Changed(x => updateTimer.SetUpdated()));
            return this;
        }

        /// <summary>
        /// Copies every editable field into the model; InstrumentKey has no setter here and is not
        /// written.
        /// </summary>
        internal void ApplyChanges()
        {
            model.DisplayIndex = displayIndex;
            model.Name = name;
            model.InitQuantity = initQuantity;
            model.Commission = commissionRate;
            model.GridQuantity = gridQuantity;
            model.GridStep = gridStep;
            model.HighestStopPrice = highestStopPrice;
            model.LowestStopPrice = lowestStopPrice;
            IsChanged = false;
        }

        internal void Reset()
        {
            // Fields are set directly, not through the setters, so CheckChanges doesn't run once
            // per field against a half-copied buffer; the empty property name then tells bindings
            // that every property changed.
            displayIndex = model.DisplayIndex;
            name = model.Name;
            instrumentKey = model.InstrumentKey;
            initQuantity = model.InitQuantity;
            commissionRate = model.Commission;
            gridQuantity = model.GridQuantity;
            gridStep = model.GridStep;
            highestStopPrice = model.HighestStopPrice;
            lowestStopPrice = model.LowestStopPrice;
            IsChanged = false;
            OnPropertyChanged(string.Empty);
        }

        void CheckChanges()
        {
            // GridStepIncrement is derived from gridStep, so its change is announced on every
            // edit.
            OnPropertyChanged(nameof(GridStepIncrement));

            // IsChanged is true while any buffered field differs from the model, so editing a
            // value and setting it back turns it false again.
            IsChanged =
                displayIndex != model.DisplayIndex ||
                name != model.Name ||
                instrumentKey != model.InstrumentKey ||
                initQuantity != model.InitQuantity ||
                commissionRate != model.Commission ||
                gridQuantity != model.GridQuantity ||
                gridStep != model.GridStep ||
                highestStopPrice != model.HighestStopPrice ||
                lowestStopPrice != model.LowestStopPrice;
            CheckMinStep();
        }

        void OnUpdateTimer()
        {
            // The ticker and position objects stay the same instances between SetSettings calls;
            // raising these makes bindings reread their changing members.
            OnPropertyChanged(nameof(BookTicker));
            OnPropertyChanged(nameof(UserPosition));

            // A zero commission is filled from the maker rate of the security through the setter,
            // which marks the dialog as changed.
            if (commissionRate == 0)
            {
                CommissionRate = security.MakerCommissionRate.Normalize();
            }
            CheckMinStep();
        }

        void CheckMinStep()
        {

            // The minimum step is measured at the current best bid. It moves with the market even
            // when no setting changes.
            this.gridStepIncrementMin = this.instrumentKey.GetMinStepIncrement(this.bookTicker.BestBidPrice, this.commissionRate);
            OnPropertyChanged(nameof(GridStepIncrementMin));
            gridStepSuggestionCommand.SetMinStep(this.gridStepIncrementMin);
            // Example: with a minimum of 0.5 and a step whose increment is 0.3 the loss message
            // shows; at 0.5 or more it clears.
            if (GridStepIncrement < this.gridStepIncrementMin)
            {
                Message = LocalizationKeys.MsgCommissionLossKey.Localize();
            }
            else
            {
                Message = string.Empty;
            }
        }

        void ChangesApplyHandler()
        {
            // Apply order: buffer into the model, save the model, then close, which in turn
            // disposes this view model through the Closed handler.
            ApplyChanges();

            TradingBotsManager.Save(model);

            this.window.Close();
        }
    }

    #endregion
}
