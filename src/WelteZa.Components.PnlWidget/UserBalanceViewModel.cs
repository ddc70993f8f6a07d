/*
 * Shows the free balances of the current instrument's base and quote assets, rounded to the
 * security's price increment. The security's balance source decides which of the two sides are
 * enabled. An instrument change resets both values to the not-available text. Balance events
 * update a side only when that side is enabled, the balance belongs to the instrument and the
 * asset name matches.
 */
using System;
using WelteZa.Common;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager.WPF;
using WelteZa.UI.Localization;

namespace WelteZa.Components.PnlWidget
{
    public class UserBalanceViewModel : InstrumentViewModel
    {
        private SecurityBalanceMode modes;

        private bool baseActiveEnabled;
        private string baseActive;
        private string baseActiveBalance;

        private bool quoteActiveEnabled;
        private string quoteActive;
        private string quoteActiveBalance;

        /// <summary>
        /// Balances are rounded to the price increment, not to a quantity step.
        /// </summary>
        private decimal priceStep;

        public UserBalanceViewModel()
        {
            // Not-available text until the first matching balance arrives.
            baseActiveBalance = LanguagePnlWidgetKeys.NotAvailableKey.Localize();
            quoteActiveBalance = LanguagePnlWidgetKeys.NotAvailableKey.Localize();
        }

        public bool BaseActiveEnabled
        {
            get => baseActiveEnabled;
            set => SetProperty(ref baseActiveEnabled, value);
        }

        public string BaseActive
        {
            get => baseActive;
            set => SetProperty(ref baseActive, value);
        }

        public string BaseActiveBalance
        {
            get => baseActiveBalance;
            set => SetProperty(ref baseActiveBalance, value);
        }

        public bool QuoteActiveEnabled
        {
            get => quoteActiveEnabled;
            set => SetProperty(ref quoteActiveEnabled, value);
        }

        public string QuoteActive
        {
            get => quoteActive;
            set => SetProperty(ref quoteActive, value);
        }

        public string QuoteActiveBalance
        {
            get => quoteActiveBalance;
            set => SetProperty(ref quoteActiveBalance, value);
        }

        protected override void OnInstrumentChanged(IInstrumentKey key)
        {
            base.OnInstrumentChanged(key);

            var security = key.GetSecurity();
            modes = security.BalanceSource;
            priceStep = security.Price.Increment;

            // Both enables both sides; BaseActive or QuoteActive enables only that side.
            BaseActiveEnabled = modes == SecurityBalanceMode.BaseActive || modes == SecurityBalanceMode.Both;
            BaseActive = security.BaseActive;

            QuoteActiveEnabled = modes == SecurityBalanceMode.QuoteActive || modes == SecurityBalanceMode.Both;
            QuoteActive = security.QuoteActive;

            // The previous instrument's balances are not shown under the new asset names.
            BaseActiveBalance = LanguagePnlWidgetKeys.NotAvailableKey.Localize();
            QuoteActiveBalance = LanguagePnlWidgetKeys.NotAvailableKey.Localize();
        }

        protected override IDisposable Subscribe()
        {
            return Consumer.SubscribeAllUserBalances(UserBalancesHandler);
        }

        private void UserBalancesHandler(IUserBalance balance)
        {
            // The asset names are compared by exact, case-sensitive match. The two checks are
            // independent, so if the base and quote names were the same, one balance would fill
            // both sides.
            if (BaseActiveEnabled && InstrumentKeyExtenstions.IsInstrumentBalance(InstrumentKey, balance) &&
                string.Equals(balance.Key.Asset, BaseActive))
            {
                // ToString uses the current culture, unlike the fixed format in the PnL widget.
                BaseActiveBalance = DecimalExtensions.RoundToStep(balance.Free, priceStep).ToString();
            }

            if (QuoteActiveEnabled && InstrumentKeyExtenstions.IsInstrumentBalance(InstrumentKey, balance) &&
                string.Equals(balance.Key.Asset, QuoteActive))
            {
                QuoteActiveBalance = DecimalExtensions.RoundToStep(balance.Free, priceStep).ToString();
            }
        }
    }
}
