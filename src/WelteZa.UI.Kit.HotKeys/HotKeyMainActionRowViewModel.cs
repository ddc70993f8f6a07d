/*
 * Row model used for the limit and market buy and sell actions. It adds a tooltip key, chosen once
 * from the action, and a market side with flags for showing and enabling its side selector.
 * HotKeysCollection sets that side and those flags for the market rows.
 */
using WelteZa.UI.Localization;

namespace WelteZa.UI.Kit.HotKeys
{
    internal class HotKeyMainActionRowViewModel : HotKeyActionRowViewModel
    {
        private MarketSide side;
        private bool isMarketSideEnabled;
        private bool isMarketSideVisible;

        public HotKeyMainActionRowViewModel(ActionHotKeysSettings model) : base(model)
        {
            ActionTooltipKey = TooltipKeyByActionType(model.Action);
        }

        #region Public properties
        public ILocalizationKey ActionTooltipKey { get; set; }

        public MarketSide Side
        {
            get => side;
            set => SetProperty(ref side, value);
        }

        public bool IsMarketSideEnabled
        {
            get => isMarketSideEnabled;
            set => SetProperty(ref isMarketSideEnabled, value);
        }

        public bool IsMarketSideVisible
        {
            get => isMarketSideVisible;
            set => SetProperty(ref isMarketSideVisible, value);
        }

        #endregion

        #region Private methods
        private ILocalizationKey TooltipKeyByActionType(HotKeyAction action)
        {
            // Limit and market buy/sell actions each get the tooltip for their order type. Any
            // other action returns null, so no tooltip key is set.
            if (action == HotKeyAction.LimitBuyOrder || action == HotKeyAction.LimitSellOrder)
            {
                return LanguageHotKeysWindowKeys.LimitTooltipKey;
            }
            else if (action == HotKeyAction.MarketBuyOrder || action == HotKeyAction.MarketSellOrder)
            {
                return LanguageHotKeysWindowKeys.MarketTooltipKey;
            }

            return null;
        }
        #endregion
    }
}
