/*
 * Registers this assembly's English and Russian resource dictionaries with the shared language
 * service and exposes a fixed set of localization keys as static read-only fields. Each key is an
 * object returned by a parameterless LocalizationKey.Create call, so a key is told apart by the
 * field that holds it rather than by any text passed in. Blank lines group the fields into
 * commands, bot details, init settings, grid settings, stop settings, general labels and table
 * entries. Init has no guard, so every call passes both paths to Register again.
 */
using WelteZa.UI.Localization;

namespace WelteZa.Connectors.TradingBots
{
    public static class LocalizationKeys
    {
        /// <summary>
        /// Both dictionaries must be registered before any of the keys below are looked up.
        /// </summary>
        public static void Init()
        {
            // The path uses the relative pack URI form (assembly name, then ;component/, then the
            // resource path), so the dictionary is resolved from resources compiled into this
            // assembly.
            LanguageService.Current.Register("/WelteZa.Connectors.TradingBots;component/Localization/TradingBots-Lang.en-US.xaml");
            // This call is made after the en-US one, and the two paths differ only in the culture
            // segment of the file name.
            LanguageService.Current.Register("/WelteZa.Connectors.TradingBots;component/Localization/TradingBots-Lang.ru-RU.xaml");
        }

        /// <summary>
        /// Each key is created once in this static initializer, so its identity must stay fixed for
        /// the lifetime of the process.
        /// </summary>
        public static readonly ILocalizationKey TradingBotsKey = LocalizationKey.Create();
        /// <summary>
        /// Like every field here, these command keys are created in declaration order when the
        /// class is first initialized, because static field initializers run top to bottom.
        /// </summary>
        public static readonly ILocalizationKey NewCommandKey = LocalizationKey.Create();
        public static readonly ILocalizationKey ApplyCommandKey = LocalizationKey.Create();
        public static readonly ILocalizationKey CancelCommandKey = LocalizationKey.Create();
        public static readonly ILocalizationKey SuggestionCommandKey = LocalizationKey.Create();
        public static readonly ILocalizationKey CopyCommandKey = LocalizationKey.Create();
        public static readonly ILocalizationKey RemoveCommandKey = LocalizationKey.Create();
        
        public static readonly ILocalizationKey BotNameKey = LocalizationKey.Create();
        public static readonly ILocalizationKey BotInstrumentKey = LocalizationKey.Create();
        public static readonly ILocalizationKey BotMarketKey = LocalizationKey.Create();
        public static readonly ILocalizationKey BotPositionKey = LocalizationKey.Create();
        
        /// <summary>
        /// These keys share their names with GridBotSettings members such as InitOrderSide,
        /// InitPriceIsMarket, InitPrice and InitQuantity.
        /// </summary>
        public static readonly ILocalizationKey InitSettingsKey = LocalizationKey.Create();
        public static readonly ILocalizationKey InitOrderSideKey = LocalizationKey.Create();
        public static readonly ILocalizationKey InitPriceIsMarketKey = LocalizationKey.Create();
        public static readonly ILocalizationKey InitPriceKey = LocalizationKey.Create();
        public static readonly ILocalizationKey InitQuantityKey = LocalizationKey.Create();
        public static readonly ILocalizationKey CommissionKey = LocalizationKey.Create();
        
        /// <summary>
        /// Separate buy and sell keys sit next to the combined quantity and step keys, in the same
        /// way GridBotSettings holds GridQuantityBuy/Sell and GridStepBuy/Sell pairs.
        /// </summary>
        public static readonly ILocalizationKey GridSettingsKey = LocalizationKey.Create();
        public static readonly ILocalizationKey GridQuantityKey = LocalizationKey.Create();
        public static readonly ILocalizationKey GridStepKey = LocalizationKey.Create();
        public static readonly ILocalizationKey GridSymmetricalKey = LocalizationKey.Create();
        public static readonly ILocalizationKey GridQuantityBuyKey = LocalizationKey.Create();
        public static readonly ILocalizationKey GridQuantitySellKey = LocalizationKey.Create();
        public static readonly ILocalizationKey GridStepBuyKey = LocalizationKey.Create();
        public static readonly ILocalizationKey GridStepSellKey = LocalizationKey.Create();
        public static readonly ILocalizationKey GridStepMinKey = LocalizationKey.Create();
        /// <summary>
        /// Unlike its neighbours this field has no Key suffix, so any code that refers to it must
        /// use the name exactly as written.
        /// </summary>
        public static readonly ILocalizationKey AlwaysInPosition = LocalizationKey.Create();
        
        public static readonly ILocalizationKey StopSettingsKey = LocalizationKey.Create();
        public static readonly ILocalizationKey HighestPriceKey = LocalizationKey.Create();
        public static readonly ILocalizationKey LowestPriceKey = LocalizationKey.Create();
        
        public static readonly ILocalizationKey NotSelectedKey = LocalizationKey.Create();
        public static readonly ILocalizationKey SelectInstrumentKey = LocalizationKey.Create();
        public static readonly ILocalizationKey StartKey = LocalizationKey.Create();
        public static readonly ILocalizationKey StopKey = LocalizationKey.Create();
        public static readonly ILocalizationKey OnStopKey = LocalizationKey.Create();
        public static readonly ILocalizationKey CancelOrdersKey = LocalizationKey.Create();
        public static readonly ILocalizationKey ClosePositionKey = LocalizationKey.Create();
        public static readonly ILocalizationKey MsgCommissionLossKey = LocalizationKey.Create();
        public static readonly ILocalizationKey DblClickToEditKey = LocalizationKey.Create();
        
        /// <summary>
        /// The Table-prefixed keys form the last group, and like the rest they are only meaningful
        /// once Init has registered the dictionaries.
        /// </summary>
        public static readonly ILocalizationKey TableLastStartTimeKey = LocalizationKey.Create();
        public static readonly ILocalizationKey TableTotalVolumeKey = LocalizationKey.Create();
        public static readonly ILocalizationKey TableBotPositionKey = LocalizationKey.Create();
        public static readonly ILocalizationKey TableCommissionKey = LocalizationKey.Create();
        public static readonly ILocalizationKey TableTurnoverKey = LocalizationKey.Create();
        public static readonly ILocalizationKey TableDealsCountKey = LocalizationKey.Create();
        public static readonly ILocalizationKey TableGridStepKey = LocalizationKey.Create();
        public static readonly ILocalizationKey TableGridQuantityKey = LocalizationKey.Create();
    }
}
