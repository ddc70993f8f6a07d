/*
 * Builds the editable rows of the hot-key settings window from HotKeysStorage, checks their
 * bindings against each other, and keeps the market buy and sell sides in step. Update rebuilds
 * every row from storage. It puts the limit and market buy/sell rows in a dictionary keyed by
 * action and the remaining rows in a list, and gives each row the Validation delegate and a change
 * handler. Validation looks for another action bound to the same combination and for modifier-only
 * or reserved keys, and returns a message or an empty string. Changes to a row's ValidationError
 * go to the one subscribed callback, while changes to the market rows rewrite IsMarketBuyAsk in
 * storage.
 */
using WelteZa.UI.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace WelteZa.UI.Kit.HotKeys
{
    internal class HotKeysCollection
    {
        private readonly HotKeysStorage hotKeysStorage = HotKeysStorage.Instance;
        /// <summary>
        /// The code below indexes all four main actions directly, so storage must contain each of
        /// them, or the lookups throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<HotKeyAction, HotKeyMainActionRowViewModel> mainHotKeyActions = new();
        /// <summary>
        /// Every other row that is not skipped, in the order storage enumerates them.
        /// </summary>
        private readonly List<HotKeyActionRowViewModel> otherHotKeyActions = new();
        /// <summary>
        /// Only one subscriber is kept; a later SubscribeValidationErrors call replaces it.
        /// </summary>
        private Action validationErrorsAction = null;
        /// <summary>
        /// Set while one market row's side is copied to the other, so that the second Side change
        /// is not handled again.
        /// </summary>
        private bool isUpdatingMarketSide = false;

        public HotKeysCollection()
        {
            // Update must run first, because the two market lookups below need the dictionary
            // filled.
            Update();

            var marketBuy = mainHotKeyActions[HotKeyAction.MarketBuyOrder];
            var marketSell = mainHotKeyActions[HotKeyAction.MarketSellOrder];
            // The side selectors start out editable only when storage holds a side, meaning
            // IsMarketBuyAsk is not null.
            var marketSideEnabled = hotKeysStorage.IsMarketBuyAsk.HasValue;

            marketSell.IsMarketSideEnabled = marketSideEnabled;
            marketBuy.IsMarketSideEnabled = marketSideEnabled;
        }

        #region Public methods
        public IEnumerable<HotKeyMainActionRowViewModel> MainHotKeyActions
        {
            get
            {
                // An empty collection is rebuilt on read; Update refills both containers.
                if (mainHotKeyActions.Count == 0) Update();
                return mainHotKeyActions.Values;
            }
        }

        public IEnumerable<HotKeyActionRowViewModel> OtherHotKeyActions
        {
            get
            {
                if (otherHotKeyActions.Count == 0) Update();
                return otherHotKeyActions;
            }
        }

        /// <summary>
        /// Other rows come first, then main rows. Validation stops at the first clash in this
        /// sequence, so this order decides which action a message names.
        /// </summary>
        public IEnumerable<HotKeyActionRowViewModel> AllHotKeyActions => otherHotKeyActions.Concat(mainHotKeyActions.Values);

        public void SubscribeValidationErrors(Action action)
        {
            validationErrorsAction = action;
        }

        public void Update()
        {
            // Both containers are cleared and new row objects are created, so rows handed out
            // earlier are no longer part of the collection.
            mainHotKeyActions.Clear();
            otherHotKeyActions.Clear();

            // Read once, so both market rows get their sides from the same value; null is treated
            // like false below.
            var isBidOrAsk = hotKeysStorage.IsMarketBuyAsk;

            foreach (var action in hotKeysStorage)
            {
                // None and the multiplier and lot selections get no row, so they are neither shown
                // nor validated here.
                if (LookupLists.ActionsToSkip.Contains(action.Action))
                    continue;

                HotKeyActionRowViewModel row;

                if (action.Action == HotKeyAction.LimitBuyOrder || action.Action == HotKeyAction.LimitSellOrder)
                {
                    var mainRow = new HotKeyMainActionRowViewModel(action);
                    mainHotKeyActions.Add(action.Action, mainRow);
                    row = mainRow;
                }
                else if (action.Action == HotKeyAction.MarketBuyOrder || action.Action == HotKeyAction.MarketSellOrder)
                {
                    // Worked cases: true gives buy Ask and sell Bid, while false or null gives buy
                    // Bid and sell Ask, so the two rows always start on opposite sides.
                    var marketRow = new HotKeyMainActionRowViewModel(action)
                    {
                        IsMarketSideVisible = true,
                        Side = action.Action == HotKeyAction.MarketBuyOrder 
                            ? (isBidOrAsk == true ? MarketSide.Ask : MarketSide.Bid)
                            : (isBidOrAsk == true ? MarketSide.Bid : MarketSide.Ask)
                    };

                    // Only market rows get the side and primary-key handler. Every row, market
                    // rows included, also gets OnRowPropertyChanged below.
                    marketRow.PropertyChanged += OnMarketOrderRowChanged;
                    mainHotKeyActions.Add(action.Action, marketRow);
                    row = marketRow;
                }
                else
                {
                    row = new HotKeyActionRowViewModel(action);
                    otherHotKeyActions.Add(row);
                }

                // Each row validates through the collection, so its check can see every other row.
                row.Validation = Validation;
                row.PropertyChanged += OnRowPropertyChanged;
            }
        }

        public HotKeyMainActionRowViewModel GetMainHotKeyAction(HotKeyAction action)
        {
            // Any action not in the dictionary, such as a non-main action, throws
            // KeyNotFoundException.
            return mainHotKeyActions[action];
        }
        #endregion

        #region Private methods
        private void OnRowPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only validation error changes are forwarded. The callback gets no arguments and must
            // read the errors itself.
            if (e.PropertyName == nameof(HotKeyActionRowViewModel.ValidationError))
            {
                validationErrorsAction?.Invoke();
            }
        }

        private void OnMarketOrderRowChanged(object sender, PropertyChangedEventArgs e)
        {
            // Sides can be chosen only while both market rows share an equal primary combination;
            // otherwise the stored side is cleared.
            if (e.PropertyName == nameof(HotKeyActionRowViewModel.PrimaryHotKey))
            {
                var marketBuy = mainHotKeyActions[HotKeyAction.MarketBuyOrder];
                var marketSell = mainHotKeyActions[HotKeyAction.MarketSellOrder];

                var marketSideEnabled = marketBuy.PrimaryHotKey.Equals(marketSell.PrimaryHotKey);

                marketBuy.IsMarketSideEnabled = marketSell.IsMarketSideEnabled = marketSideEnabled;

                // Worked cases: equal primaries with buy on Ask store true, and equal primaries
                // with buy on Bid store false. Unequal primaries store null.
                hotKeysStorage.IsMarketBuyAsk = marketSideEnabled
                    ? marketBuy.Side == MarketSide.Ask
                    : null;
            }
            else if (e.PropertyName == nameof(HotKeyMainActionRowViewModel.Side) && !isUpdatingMarketSide)
            {
                // Any Side change raised for the other row while this block runs is skipped by the
                // flag check above, so storage is written once.
                isUpdatingMarketSide = true;

                var row = (HotKeyMainActionRowViewModel)sender;

                if (row.Action == HotKeyAction.MarketBuyOrder)
                {
                    // Buy on Ask stores true and puts sell on Bid; buy on Bid stores false and
                    // puts sell on Ask.
                    hotKeysStorage.IsMarketBuyAsk = row.Side == MarketSide.Ask;
                    var marketSell = mainHotKeyActions[HotKeyAction.MarketSellOrder];
                    marketSell.Side = hotKeysStorage.IsMarketBuyAsk.Value ? MarketSide.Bid : MarketSide.Ask;
                }
                else if (row.Action == HotKeyAction.MarketSellOrder)
                {
                    // Sell on Bid means buy on Ask, so true is stored and buy is set to Ask; sell
                    // on Ask stores false and sets buy to Bid.
                    hotKeysStorage.IsMarketBuyAsk = row.Side == MarketSide.Bid;
                    var marketBuy = mainHotKeyActions[HotKeyAction.MarketBuyOrder];
                    marketBuy.Side = hotKeysStorage.IsMarketBuyAsk.Value ? MarketSide.Ask : MarketSide.Bid;
                }

                isUpdatingMarketSide = false;
            }
        }

        /// <summary>
        /// Returns an empty string when the combination is acceptable, and a message otherwise. It
        /// returns early for empty input and for buy/sell pairs whose primaries match. It then
        /// finds a clashing action, and the modifier-only and reserved-key errors take precedence
        /// over that clash message.
        /// </summary>
        private string Validation(HotKeyAction hotKeyAction, HotKeyViewModel hotKey, MouseButton mouseKeyType)
        {
            var clashingAction = HotKeyAction.None;

            // Nothing bound at all, a null or empty key with no mouse button, is always accepted.
            if (hotKey is null && mouseKeyType == MouseButton.No ||
                hotKey is { Modifiers: ModifierKeys.None, Key: Key.None } && mouseKeyType == MouseButton.No)
            {
                return string.Empty;
            }

            // This exemption looks only at the pair's two primary combinations, not at the hotKey
            // argument.
            if (hotKeyAction == HotKeyAction.LimitBuyOrder || hotKeyAction == HotKeyAction.LimitSellOrder)
            {
                // if "Buy Order" and "Sell Order" use the same key combination, then this is normal case and no need show warnings
                var buyOrder = mainHotKeyActions[HotKeyAction.LimitBuyOrder];
                var sellOrder = mainHotKeyActions[HotKeyAction.LimitSellOrder];

                if (buyOrder.PrimaryHotKey.MouseButton == sellOrder.PrimaryHotKey.MouseButton
                    && buyOrder.PrimaryHotKey.KeyboardKey.Key == sellOrder.PrimaryHotKey.KeyboardKey.Key
                    && buyOrder.PrimaryHotKey.KeyboardKey.Modifiers == sellOrder.PrimaryHotKey.KeyboardKey.Modifiers)
                {
                    return string.Empty;
                }
            }
            else if (hotKeyAction == HotKeyAction.MarketBuyOrder || hotKeyAction == HotKeyAction.MarketSellOrder)
            {
                // if "Market Buy Order" and "Market Sell Order" use the same key combination, then this is normal case and no need show warnings
                var buyOrder = mainHotKeyActions[HotKeyAction.MarketBuyOrder];
                var sellOrder = mainHotKeyActions[HotKeyAction.MarketSellOrder];

                if (buyOrder.PrimaryHotKey.MouseButton == sellOrder.PrimaryHotKey.MouseButton
                    && buyOrder.PrimaryHotKey.KeyboardKey.Key == sellOrder.PrimaryHotKey.KeyboardKey.Key
                    && buyOrder.PrimaryHotKey.KeyboardKey.Modifiers == sellOrder.PrimaryHotKey.KeyboardKey.Modifiers)
                {
                    return string.Empty;
                }
            }

            // Stops at the first row of a different action that matches.
            foreach (var row in AllHotKeyActions)
            {
                var primary = row.PrimaryHotKey;
                var secondary = row.SecondaryHotKey;

                // A match is the same keyboard part with the same mouse button, or the same
                // non-empty keyboard part on a row that has no mouse button. Example: Ctrl+B with
                // LMB clashes with a row bound to Ctrl+B alone, but an empty key with LMB does not
                // clash with an empty key with RMB.
                if ((primary.KeyboardKey.Equals(hotKey) && primary.MouseButton.Equals(mouseKeyType))
                    || (secondary.KeyboardKey.Equals(hotKey) && secondary.MouseButton.Equals(mouseKeyType))
                    || (primary.KeyboardKey.Equals(hotKey) && primary.MouseButton.Equals(MouseButton.No) && !hotKey.IsEmpty)
                    || (secondary.KeyboardKey.Equals(hotKey) && secondary.MouseButton.Equals(MouseButton.No) && !hotKey.IsEmpty))
                {
                    // Rows of the same action are skipped, so an action's primary and secondary
                    // bindings never clash with each other.
                    if (row.Action != hotKeyAction)
                    {
                        clashingAction = row.Action;
                        break;
                    }
                }
            }

            // Modifiers without a key or mouse button are rejected; for example, Ctrl alone is
            // rejected.
            if (hotKey?.Key == Key.None && hotKey.Modifiers != ModifierKeys.None && mouseKeyType == MouseButton.No)
            {
                return LanguageHotKeysWindowKeys.ForbiddenErrorKey.Localize();
            }

            // Digits 1 to 5, bare or with Ctrl, are rejected for actions declared before
            // SelectMultiplicator1 unless a mouse button is added.
            if (LookupLists.ReservedKeys.Any(x => x.Key == hotKey?.Key && x.Modifiers == hotKey.Modifiers) &&
                mouseKeyType == MouseButton.No && hotKeyAction < HotKeyAction.SelectMultiplicator1)
            {
                return LanguageHotKeysWindowKeys.ForbiddenErrorKey.Localize();
            }

            string strKey = ToString(hotKey, mouseKeyType);

            LanguageExtension.TryLocalize(clashingAction, out var translation);
            
            // The message is the combination followed by the clashing action's localized name, for
            // example "Ctrl+B + LMB - " and then that name.
            return clashingAction == HotKeyAction.None ? string.Empty : $"{strKey} - {translation}";
        }

        private string ToString(HotKeyViewModel keyboardKey, MouseButton mouseKeyType)
        {
            // Worked cases: a null key with no button prints an empty string, and an empty key
            // with LMB prints "LMB". Ctrl+B with no button prints "Ctrl+B", and Ctrl+B with LMB
            // prints "Ctrl+B + LMB".
            if (keyboardKey is null || keyboardKey is { Key: Key.None, Modifiers: ModifierKeys.None } || mouseKeyType == MouseButton.No)
            {
                return mouseKeyType == MouseButton.No ? keyboardKey == null ? string.Empty : $"{keyboardKey}" : $"{mouseKeyType}";
            }
            else
            {
                return $"{keyboardKey} + {mouseKeyType}";
            }
        }
        #endregion
    }
}
