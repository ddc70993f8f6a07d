/*
 * Shows the profit and loss of the user's position on the current instrument as signed text, in
 * net or ROE percentage mode, together with a connection message and an embedded lot widget.
 * Position events store the matching position. Both the timer and a mode change recompute the text
 * from the stored position. An instrument change clears the old position and passes the key on to
 * the lot widget. Connector state events choose which message, if any, is shown.
 */
using WelteZa.Common;
using WelteZa.Common.Services;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager.WPF;
using WelteZa.UI.Kit;
using WelteZa.UI.Localization;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Input;

namespace WelteZa.Components.PnlWidget
{
    public enum PnlMode
    {
        Net,
        ROE
    }

    public class PnlWigdetViewModel : InstrumentViewModel
    {
        /// <summary>
        /// Fixed '.' decimal separator, so the PnL text does not depend on the current culture.
        /// </summary>
        private static readonly NumberFormatInfo NumberFormatInfo;
        private IUserPosition currentPosition;

        private ILocalizationKey messageKey;

        private bool isSpotExchange;

        private string pnlAbsoluteText;
        private string pnlPercentageText;

        private bool isPositive;

        private decimal positionAmount;
        private PositionSide positionSide;

        private PnlMode pnlMode;

        private string symbol;

        public bool IsSpotExchange
        {
            get { return isSpotExchange; }
            set { SetProperty(ref isSpotExchange, value); }
        }

        static PnlWigdetViewModel()
        {
            NumberFormatInfo = new NumberFormatInfo()
            {
                NumberDecimalSeparator = ".",
                NumberGroupSeparator = " "
            };

            // Runs once for the type, before the first instance is created, so the language keys
            // are ready for every instance.
            LanguagePnlWidgetKeys.Init();
        }

        public PnlWigdetViewModel()
        {
            isPositive = true;

            AttachDispose(LotWidget = new LotWidgetViewModel());

            CreateConnectorState();
            AttachDispose(StateViewModel.SubscribeState(ConnectorStateHandler));

            // Starts as "0.000" and "0.00%", shown as positive.
            SetStatus(0, 0, true);

            // UpdatePnl also runs on every timer tick, so the text follows price changes between
            // position events.
            AttachDispose(ExDefaultTimer.SetOnTimer(UpdatePnl));
        }

        public LotWidgetViewModel LotWidget
        {
            get;
        }

        public ILocalizationKey MessageKey
        {
            get => messageKey;
            private set => SetProperty(ref messageKey, value);
        }

        public string Symbol
        {
            get => symbol;
            set => SetProperty(ref symbol, value);
        }

        public decimal PositionAmount
        {
            get => positionAmount;
            private set => SetProperty(ref positionAmount, value);
        }

        public PositionSide PositionSide
        {
            get => positionSide;
            private set => SetProperty(ref positionSide, value);
        }

        public string PnlAbsoluteText
        {
            get => pnlAbsoluteText;
            private set => SetProperty(ref pnlAbsoluteText, value);
        }

        public string PnlPercentageText
        {
            get => pnlPercentageText;
            private set => SetProperty(ref pnlPercentageText, value);
        }

        public bool IsPnlPositive
        {
            get => isPositive;
            private set => SetProperty(ref isPositive, value);
        }

        public void SetPnlMode(PnlMode pnlMode)
        {
            this.pnlMode = pnlMode;
            UpdatePnl();
        }

        protected override IDisposable Subscribe()
        {
            return SubscribeAllUserPositions(UserPositionsHandler);
        }

        protected override void OnInstrumentChanged(IInstrumentKey instrumentKey)
        {
            base.OnInstrumentChanged(instrumentKey);

            // Drops the previous instrument's position; zeros show until this one's arrives.
            currentPosition = null;
            PositionAmount = 0;
            PositionSide = PositionSide.None;
            SetStatus(0, 0, true);

            LotWidget.SetInstrumentKey(instrumentKey);

            var security = instrumentKey.GetSecurity();
            Symbol = security.BaseActive;

            IsSpotExchange = InstrumentKey.MarketKey.Exchange == ExchangeType.SpotSmartX;
        }

        /// <summary>
        /// Positions for other instruments are not stored, but the stored position is still
        /// recomputed.
        /// </summary>
        private void UserPositionsHandler(IUserPosition position)
        {
            if (Equals(position.Key, InstrumentKey))
            {
                currentPosition = position;

                // Shown without a sign; the side carries the direction, and an amount of zero
                // gives None.
                PositionAmount = Math.Abs(currentPosition.Amount);
                PositionSide = PositionAmount == 0 ? PositionSide.None : currentPosition.Direction;
            }

            UpdatePnl();
        }

        private void ConnectorStateHandler(ConnectorStateViewModel model)
        {
            // No connection takes priority over missing API keys; a connected private connector
            // clears the message.
            if (!model.State.Equals(CommonServiceState.Connected))
            {
                MessageKey = LanguagePnlWidgetKeys.NoConnectionKey;
                return;
            }

            if (!model.IsPrivate)
            {
                MessageKey = LanguagePnlWidgetKeys.NoApiKeysKey;
                return;
            }

            MessageKey = null;
        }

        private void UpdatePnl()
        {
            if (currentPosition == null)
                return;

            if (currentPosition.Amount != 0)
            {
                currentPosition.CalculatePnl();

                var pnlPercentage = pnlMode == PnlMode.ROE ? currentPosition.PnlROE : currentPosition.PnlNet;
                // Shown as positive only when both values are non-negative; for example, Pnl 1.5
                // with a percentage of -0.2 is shown as negative.
                var isPositive = pnlPercentage >= 0 && currentPosition.Pnl >= 0;
                SetStatus(currentPosition.Pnl, pnlPercentage, isPositive);
            }
            else
            {
                SetStatus(0, 0, true);
            }
        }

        private void SetStatus(decimal basePnl, decimal pnlPercentage, bool isPositive)
        {
            // For example, 12.3456 becomes "+12.346", -0.5 becomes "-0.500" and zero becomes
            // "0.000" without a sign; a percentage of 3.1 becomes "+3.10%".
            PnlAbsoluteText = basePnl.ToString("+#0.000;-#0.000;0.000", NumberFormatInfo);
            PnlPercentageText = $"{pnlPercentage.ToString("+#0.00;-#0.00;0.00", NumberFormatInfo)}%";
            IsPnlPositive = isPositive;
        }
    }
}
