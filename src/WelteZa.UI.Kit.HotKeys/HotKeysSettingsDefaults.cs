/*
 * Supplies the factory default for every hot key action. It maps each action to a primary
 * combination and wraps it via ActionHotKeysSettings.Create, which adds an empty alternative
 * combination. Unset properties keep their field defaults: Key.None, ModifierKeys.None and
 * MouseButton.No. So a mouse-only entry such as the limit orders means a plain click with no key
 * held.
 */
using System.Windows.Input;

namespace WelteZa.UI.Kit.HotKeys
{
    internal static class HotKeysSettingsDefaults
    {
        /// <summary>
        /// The result always holds exactly two combination sections. Only the primary one carries a
        /// default; the alternative has no key, modifier or button.
        /// </summary>
        internal static ActionHotKeysSettings GetValue(HotKeyAction action)
        {
            var hotKeyCombinationSettings = GetPrimaryHotKey(action);

            return ActionHotKeysSettings.Create(action, hotKeyCombinationSettings);
        }

        /// <summary>
        /// Several pairs deliberately share a combination. Either the side of the row or the mouse
        /// button tells them apart.
        /// </summary>
        private static HotKeyCombinationSettings GetPrimaryHotKey(HotKeyAction action)
        {
            switch (action)
            {
                // Both limit orders use a plain left click. Because they are equal, the storage's
                // IsLimitShared reports true with the defaults.
                case HotKeyAction.LimitBuyOrder:
                    return new HotKeyCombinationSettings { MouseButton = MouseButton.LMB };
                case HotKeyAction.LimitSellOrder:
                    return new HotKeyCombinationSettings { MouseButton = MouseButton.LMB };
                // Arrow keys with no mouse button: Up for the best bid buy, Down for the best ask
                // sell.
                case HotKeyAction.LimitBuyBestBid:
                    return new HotKeyCombinationSettings { KeyboardKey = Key.Up, MouseButton = MouseButton.No };
                case HotKeyAction.LimitSellBestAsk:
                    return new HotKeyCombinationSettings { KeyboardKey = Key.Down, MouseButton = MouseButton.No };
                // Both market orders use a plain right click. Their primaries are then equal,
                // which is the case where HotKeysStorage loads IsMarketBuyAsk from settings
                // instead of leaving it null.
                case HotKeyAction.MarketBuyOrder:
                    return new HotKeyCombinationSettings { MouseButton = MouseButton.RMB };
                case HotKeyAction.MarketSellOrder:
                    return new HotKeyCombinationSettings { MouseButton = MouseButton.RMB };
                // The stop pairs hold a key and tell the side by the button: X or V with left
                // click for buy and right click for sell.
                case HotKeyAction.StopMarketBuy:
                    return new HotKeyCombinationSettings { KeyboardKey = Key.X, MouseButton = MouseButton.LMB };
                case HotKeyAction.StopMarketSell:
                    return new HotKeyCombinationSettings { KeyboardKey = Key.X, MouseButton = MouseButton.RMB };
                case HotKeyAction.StopLimitBuy:
                    return new HotKeyCombinationSettings { KeyboardKey = Key.V, MouseButton = MouseButton.LMB };
                case HotKeyAction.StopLimitSell:
                    return new HotKeyCombinationSettings { KeyboardKey = Key.V, MouseButton = MouseButton.RMB };
                // Keyboard-only defaults like F, A, G and Space match only when no modifier is
                // held, because matching compares modifiers exactly.
                case HotKeyAction.CancelAllOrders:
                    return new HotKeyCombinationSettings { KeyboardKey = Key.F, MouseButton = MouseButton.No };
                // Z held with a left click.
                case HotKeyAction.CancelSelectedOrder:
                    return new HotKeyCombinationSettings { KeyboardKey = Key.Z, MouseButton = MouseButton.LMB };
                case HotKeyAction.CancelPositionOnMarket:
                    return new HotKeyCombinationSettings { KeyboardKey = Key.A, MouseButton = MouseButton.No };
                // No keyboard key here: Alt alone as a modifier plus a right click.
                case HotKeyAction.SLorTPOrder:
                    return new HotKeyCombinationSettings
                    {
                        Modifiers = ModifierKeys.Alt,
                        MouseButton = MouseButton.RMB,
                    };
                case HotKeyAction.ReversePosition:
                    return new HotKeyCombinationSettings { KeyboardKey = Key.G, MouseButton = MouseButton.No };
                case HotKeyAction.ScrollToSpread:
                    return new HotKeyCombinationSettings { KeyboardKey = Key.Space, MouseButton = MouseButton.No };
                // Ctrl plus a digit selects a multiplier. The same digit without Ctrl selects a
                // lot (see SelectLot1). For example, Ctrl+D1 matches SelectMultiplicator1 and
                // plain D1 matches SelectLot1.
                case HotKeyAction.SelectMultiplicator1:
                    return new HotKeyCombinationSettings
                    {
                        KeyboardKey = Key.D1,
                        Modifiers = ModifierKeys.Control,
                        MouseButton = MouseButton.No,
                    };
                case HotKeyAction.SelectMultiplicator2:
                    return new HotKeyCombinationSettings
                    {
                        KeyboardKey = Key.D2,
                        Modifiers = ModifierKeys.Control,
                        MouseButton = MouseButton.No,
                    };
                case HotKeyAction.SelectMultiplicator3:
                    return new HotKeyCombinationSettings
                    {
                        KeyboardKey = Key.D3,
                        Modifiers = ModifierKeys.Control,
                        MouseButton = MouseButton.No,
                    };
                case HotKeyAction.SelectMultiplicator4:
                    return new HotKeyCombinationSettings
                    {
                        KeyboardKey = Key.D4,
                        Modifiers = ModifierKeys.Control,
                        MouseButton = MouseButton.No,
                    };
                case HotKeyAction.SelectMultiplicator5:
                    return new HotKeyCombinationSettings
                    {
                        KeyboardKey = Key.D5,
                        Modifiers = ModifierKeys.Control,
                        MouseButton = MouseButton.No,
                    };
                // Plain digit keys 1 to 5 with no modifiers and no mouse button.
                case HotKeyAction.SelectLot1:
                    return new HotKeyCombinationSettings { KeyboardKey = Key.D1, MouseButton = MouseButton.No };
                case HotKeyAction.SelectLot2:
                    return new HotKeyCombinationSettings { KeyboardKey = Key.D2, MouseButton = MouseButton.No };
                case HotKeyAction.SelectLot3:
                    return new HotKeyCombinationSettings { KeyboardKey = Key.D3, MouseButton = MouseButton.No };
                case HotKeyAction.SelectLot4:
                    return new HotKeyCombinationSettings { KeyboardKey = Key.D4, MouseButton = MouseButton.No };
                case HotKeyAction.SelectLot5:
                    return new HotKeyCombinationSettings { KeyboardKey = Key.D5, MouseButton = MouseButton.No };
            }

            // Any action not listed, HotKeyAction.None included, gets an empty combination that
            // GetAction never matches, because empty input returns None before the search.
            return new HotKeyCombinationSettings();
        }
    }
}
