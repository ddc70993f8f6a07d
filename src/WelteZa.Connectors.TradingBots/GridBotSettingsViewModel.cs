/*
 * Edits one grid bot's settings in a tool window. It copies the model's values into local fields,
 * lets bound properties change them, and writes them back to the model only when the user applies.
 * SetSettings must run first: it stores the model, reloads the fields through Reset, and resolves
 * the book ticker, user position and security for the instrument. Their Changed events mark the
 * update timer, whose callback OnUpdateTimer fills in market-derived defaults. Every editable
 * setter calls Check, which mirrors buy values onto sell for a symmetrical grid, recomputes
 * IsChanged against the model and refreshes the minimum step. Apply saves through
 * TradingBotsManager and closes the window, and closing the window disposes the subscriptions and
 * the timer.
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
    #region GridBotSettingsViewModel

    internal class GridBotSettingsViewModel : ExNotifyBase, IHostVisual<ExToolWindow>
    {
        /// <summary>
        /// The Changed handlers wired in SetSettings mark this timer as updated, and its callback
        /// is OnUpdateTimer, registered in the constructor.
        /// </summary>
        readonly ExUpdateTimer updateTimer = new ExUpdateTimer(250);
        /// <summary>
        /// Each suggestion command writes the chosen step back through the GridStepBuy or
        /// GridStepSell setter, so Check runs as if the user had typed it. SetSettings gives them
        /// the instrument key, and CheckMinStep gives them the minimum step.
        /// </summary>
        readonly SettingsStepSuggestionCommand gridStepBuySuggestionCommand;
        readonly SettingsStepSuggestionCommand gridStepSellSuggestionCommand;
        readonly DelegateCommand changesApplyCommand;
        readonly DelegateCommand changesCancelCommand;

        ExToolWindow window;
        /// <summary>
        /// The model is the baseline that Check compares against. The fields below are the editable
        /// copy and reach the model only in ApplyChanges.
        /// </summary>
        GridBotSettings model;
        bool isChanged;
        int displayIndex;
        string name;
        IInstrumentKey instrumentKey;
        bool initPriceIsMarket;
        decimal initPrice;
        decimal initQuantity;
        OrderSide initOrderSide;
        decimal commissionRate;
        decimal gridQuantityBuy;
        decimal gridQuantitySell;
        int gridStepBuy;
        int gridStepSell;
        decimal gridStepIncrementMin;
        bool alwaysInPosition;
        decimal highestStopPrice;
        decimal lowestStopPrice;
        /// <summary>
        /// Holds the combined book ticker, security and position subscription. It is replaced on
        /// each SetSettings call and disposed in Dispose.
        /// </summary>
        IDisposable token;
        IBookTicker bookTicker;
        IUserPosition userPosition;
        ISecurity security;
        string message;
        bool isGridSymmetrical;

        internal GridBotSettingsViewModel()
        {
            // Apply is enabled only while there are unsaved differences. The IsChanged setter
            // raises CanExecuteChanged so the button follows.
            changesApplyCommand = new DelegateCommand(ChangesApplyHandler, () => isChanged);
            // Cancel only closes the window. The model is left untouched because ApplyChanges is
            // not called. This relies on AttachControl having set the window.
            changesCancelCommand = new DelegateCommand(() => this.window.Close());

            gridStepBuySuggestionCommand = new SettingsStepSuggestionCommand(x => GridStepBuy = x);
            gridStepSellSuggestionCommand = new SettingsStepSuggestionCommand(x => GridStepSell = x);

            updateTimer.SetOnTimer(OnUpdateTimer);
        }

        public ICommand ChangesApplyCommand => changesApplyCommand;
        public ICommand ChangesCancelCommand => changesCancelCommand;

        public ICommand GridStepBuySuggestionCommand => gridStepBuySuggestionCommand;
        public ICommand GridStepSellSuggestionCommand => gridStepSellSuggestionCommand;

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
            private set => SetProperty(ref isChanged, value, changesApplyCommand.RaiseCanExecuteChanged, nameof(IsChanged));
        }

        public int DisplayIndex
        {
            get => displayIndex;
            // This and every following editable setter pass Check as a callback, so each edit
            // re-runs the symmetry, change and minimum-step logic.
            set => SetProperty(ref displayIndex, value, Check, nameof(DisplayIndex));
        }
        public string Name
        {
            get => name;
            set => SetProperty(ref name, value, Check, nameof(Name));
        }
        public bool InitPriceIsMarket
        {
            get => initPriceIsMarket;
            set => SetProperty(ref initPriceIsMarket, value, Check, nameof(InitPriceIsMarket));
        }
        public decimal InitPrice
        {
            get => initPrice;
            set => SetProperty(ref initPrice, value, Check, nameof(InitPrice));
        }
        public decimal InitQuantity
        {
            get => initQuantity;
            set => SetProperty(ref initQuantity, value, Check, nameof(InitQuantity));
        }
        public OrderSide InitOrderSide
        {
            get => initOrderSide;
            set => SetProperty(ref initOrderSide, value, Check, nameof(InitOrderSide));
        }
        public bool IsGridSymmetrical
        {
            get => isGridSymmetrical;
            set => SetProperty(ref isGridSymmetrical, value, Check, nameof(IsGridSymmetrical));
        }
        public decimal GridQuantityBuy
        {
            get => gridQuantityBuy;
            set => SetProperty(ref gridQuantityBuy, value, Check, nameof(GridQuantityBuy));
        }
        public decimal GridQuantitySell
        {
            get => gridQuantitySell;
            set => SetProperty(ref gridQuantitySell, value, Check, nameof(GridQuantitySell));
        }
        public int GridStepBuy
        {
            get => gridStepBuy;
            set => SetProperty(ref gridStepBuy, value, Check, nameof(GridStepBuy));
        }
        public int GridStepSell
        {
            get => gridStepSell;
            set => SetProperty(ref gridStepSell, value, Check, nameof(GridStepSell));
        }
        /// <summary>
        /// The increments are derived from the step count through the instrument key and are not
        /// stored. Check raises their change notifications whenever a step may have moved.
        /// </summary>
        public decimal GridStepBuyIncrement => GridBotExtensions.StepToIncrement(instrumentKey, gridStepBuy);
        public decimal GridStepSellIncrement => GridBotExtensions.StepToIncrement(instrumentKey, gridStepSell);
        public decimal GridStepIncrementMin => gridStepIncrementMin;
        public bool AlwaysInPosition
        {
            get => alwaysInPosition;
            set => SetProperty(ref alwaysInPosition, value, Check, nameof(AlwaysInPosition));
        }
        public decimal HighestStopPrice
        {
            get => highestStopPrice;
            set => SetProperty(ref highestStopPrice, value, Check, nameof(HighestStopPrice));
        }
        public decimal LowestStopPrice
        {
            get => lowestStopPrice;
            set => SetProperty(ref lowestStopPrice, value, Check, nameof(LowestStopPrice));
        }
        public decimal CommissionRate
        {
            get => commissionRate;
            set => SetProperty(ref commissionRate, value, Check, nameof(CommissionRate));
        }

        void IHostVisual<ExToolWindow>.AttachControl(ExToolWindow control)
        {
            window = control;
            // Closing the window disposes this view model, which releases the market subscriptions
            // and the timer.
            window.Closed += (s, a) => Dispose();
        }

        public override sealed void Dispose()
        {
            token?.Dispose();
            updateTimer.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Returns this view model as an IDisposable so the caller can release the subscriptions.
        /// </summary>
        internal IDisposable SetSettings(GridBotSettings model)
        {
            this.model = model;
            this.gridStepBuySuggestionCommand.SetInstrumentKey(model.InstrumentKey);
            this.gridStepSellSuggestionCommand.SetInstrumentKey(model.InstrumentKey);
            // Reset must come before the lookups below, because it is what copies the instrument
            // key from the model into instrumentKey.
            Reset();

            bookTicker = instrumentKey.GetBookTicker();
            userPosition = instrumentKey.GetUserPosition();
            security = instrumentKey.GetSecurity();

            // The previous subscription is released so that repeated calls do not stack Changed
            // handlers.
            token?.Dispose();
            token = bookTicker.Changed(x => updateTimer.SetUpdated()).ToToken(true)
            .Attach(security.Changed(x => updateTimer.SetUpdated()))
            .Attach(userPosition.Changed(x => updateTimer.SetUpdated()));
            return this;
        }

        /// <summary>
        /// Copies every editable field to the model, including isGridSymmetrical into
        /// GridSymmetrical and commissionRate into Commission. The instrument key is not written
        /// back. Clearing IsChanged disables Apply.
        /// </summary>
        internal void ApplyChanges()
        {
            model.DisplayIndex = displayIndex;
            model.Name = name;
            model.InitPriceIsMarket = initPriceIsMarket;
            model.InitPrice = initPrice;
            model.InitQuantity = initQuantity;
            model.InitOrderSide = initOrderSide;
            model.Commission = commissionRate;
            model.GridSymmetrical = isGridSymmetrical;
            model.GridQuantityBuy = gridQuantityBuy;
            model.GridQuantitySell = gridQuantitySell;
            model.GridStepBuy = gridStepBuy;
            model.GridStepSell = gridStepSell;
            model.AlwaysInPosition = alwaysInPosition;
            model.HighestStopPrice = highestStopPrice;
            model.LowestStopPrice = lowestStopPrice;
            IsChanged = false;
        }

        /// <summary>
        /// Assigns the fields directly rather than through the setters, so Check does not run once
        /// per field. The single empty-name notification then refreshes all bindings at once.
        /// </summary>
        internal void Reset()
        {
            displayIndex = model.DisplayIndex;
            name = model.Name;
            instrumentKey = model.InstrumentKey;
            initPriceIsMarket = model.InitPriceIsMarket;
            initPrice = model.InitPrice;
            initQuantity = model.InitQuantity;
            initOrderSide = model.InitOrderSide;
            commissionRate = model.Commission;
            isGridSymmetrical = model.GridSymmetrical;
            gridQuantityBuy = model.GridQuantityBuy;
            gridQuantitySell = model.GridQuantitySell;
            gridStepBuy = model.GridStepBuy;
            gridStepSell = model.GridStepSell;
            alwaysInPosition = model.AlwaysInPosition;
            highestStopPrice = model.HighestStopPrice;
            lowestStopPrice = model.LowestStopPrice;
            IsChanged = false;
            OnPropertyChanged(string.Empty);
        }

        void Check()
        {
            // With a symmetrical grid, sell mirrors buy: buy quantity 0.5 and step 3 make sell 0.5
            // and 3. The fields are written directly to avoid re-entering Check through the
            // setters. An edit to a sell value is overwritten by the buy value on this same pass.
            if (isGridSymmetrical)
            {
                this.gridQuantitySell = this.gridQuantityBuy;
                this.gridStepSell = gridStepBuy;
                OnPropertyChanged(nameof(GridQuantitySell));
                OnPropertyChanged(nameof(GridStepSell));
            }

            OnPropertyChanged(nameof(GridStepBuyIncrement));
            OnPropertyChanged(nameof(GridStepSellIncrement));

            // Because && binds tighter than ||, a different initPrice counts only when the market
            // price is off. In market mode OnUpdateTimer overwrites the price on each tick. For
            // example, with a model price of 100 and a market price of 101, nothing is reported as
            // changed.
            IsChanged =
                displayIndex != model.DisplayIndex ||
                name != model.Name ||
                instrumentKey != model.InstrumentKey ||
                initPriceIsMarket != model.InitPriceIsMarket ||
                initPrice != model.InitPrice && !initPriceIsMarket ||
                initQuantity != model.InitQuantity ||
                initOrderSide != model.InitOrderSide ||
                commissionRate != model.Commission ||
                isGridSymmetrical != model.GridSymmetrical ||
                gridQuantityBuy != model.GridQuantityBuy ||
                gridQuantitySell != model.GridQuantitySell ||
                gridStepBuy != model.GridStepBuy ||
                gridStepSell != model.GridStepSell ||
                alwaysInPosition != model.AlwaysInPosition ||
                highestStopPrice != model.HighestStopPrice ||
                lowestStopPrice != model.LowestStopPrice;
            CheckMinStep();
        }

        /// <summary>
        /// Runs from the update timer. It refreshes the live ticker and position bindings, then
        /// fills in defaults that depend on market data.
        /// </summary>
        void OnUpdateTimer()
        {
            OnPropertyChanged(nameof(BookTicker));
            OnPropertyChanged(nameof(UserPosition));

            if (initPriceIsMarket)
            {
                // A buy starts at the best bid and a sell at the best ask. The field is set
                // directly, so this tick does not run Check.
                initPrice = initOrderSide == OrderSide.Buy ? bookTicker.BestBidPrice : bookTicker.BestAskPrice;
                OnPropertyChanged(nameof(InitPrice));
            }
            // When the price is still zero, the best bid is rounded to the increment of
            // security.Price.Multiply(10). The value is assigned through the setter, so Check
            // runs.
            if (initPrice == 0)
            {
                var priceIncrement = security.Price.Multiply(10).Increment;
                InitPrice = bookTicker.BestBidPrice.RoundToStep(priceIncrement);
            }
            // The buy quantity is filled with the security's minimum lot only for a symmetrical
            // grid. Check then copies it to the sell side.
            if (gridQuantityBuy == 0 && initPrice != 0 && isGridSymmetrical)
            {
                GridQuantityBuy = security.GetMinLot(initPrice);
            }
            // A zero commission is replaced by the normalized maker rate on each tick, so a
            // commission of 0 does not persist.
            if (commissionRate == 0)
            {
                CommissionRate = security.MakerCommissionRate.Normalize();
            }
            CheckMinStep();
        }

        /// <summary>
        /// The minimum step increment is computed from the larger of initPrice and
        /// highestStopPrice, together with the commission. It is pushed to both suggestion
        /// commands. A warning is shown when either side's increment is below it; for example, a
        /// minimum of 0.02 and a buy increment of 0.01 shows the message. Otherwise the message is
        /// cleared.
        /// </summary>
        void CheckMinStep()
        {
            this.gridStepIncrementMin = this.instrumentKey.GetMinStepIncrement(Math.Max(initPrice, highestStopPrice), commissionRate);
            OnPropertyChanged(nameof(GridStepIncrementMin));
            gridStepBuySuggestionCommand.SetMinStep(this.gridStepIncrementMin);
            gridStepSellSuggestionCommand.SetMinStep(this.gridStepIncrementMin);

            if (GridStepBuyIncrement < this.gridStepIncrementMin ||
                GridStepSellIncrement < this.gridStepIncrementMin)
            {
                Message = LocalizationKeys.MsgCommissionLossKey.Localize();
            }
            else
            {
                Message = string.Empty;
            }
        }

        /// <summary>
        /// The model is updated before it is saved. Closing the window afterwards also disposes
        /// this view model.
        /// </summary>
        void ChangesApplyHandler()
        {
            ApplyChanges();

            TradingBotsManager.Save(model);

            this.window.Close();
        }
    }

    #endregion
}
