/*
 * Static tables for HotKeysCollection: the actions that get no row, and the keyboard combinations
 * that validation rejects.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace WelteZa.UI.Kit.HotKeys
{
    internal static class LookupLists
    {
        /// <summary>
        /// Update skips these actions, so no row is built or validated for them.
        /// </summary>
        internal static readonly List<HotKeyAction> ActionsToSkip = new()
        {
            HotKeyAction.None,
            HotKeyAction.SelectMultiplicator1,
            HotKeyAction.SelectMultiplicator2,
            HotKeyAction.SelectMultiplicator3,
            HotKeyAction.SelectMultiplicator4,
            HotKeyAction.SelectMultiplicator5,
            HotKeyAction.SelectLot1,
            HotKeyAction.SelectLot2,
            HotKeyAction.SelectLot3,
            HotKeyAction.SelectLot4,
            HotKeyAction.SelectLot5
        };

        /// <summary>
        /// Digits 1 to 5, bare and with Ctrl. Matching uses exact modifiers, so Ctrl+Shift+1 is not
        /// in this list.
        /// </summary>
        internal static readonly HotKeyViewModel[] ReservedKeys = new[] {
            new HotKeyViewModel(Key.D1, ModifierKeys.None),
            new HotKeyViewModel(Key.D2, ModifierKeys.None),
            new HotKeyViewModel(Key.D3, ModifierKeys.None),
            new HotKeyViewModel(Key.D4, ModifierKeys.None),
            new HotKeyViewModel(Key.D5, ModifierKeys.None),
            new HotKeyViewModel(Key.D1, ModifierKeys.Control),
            new HotKeyViewModel(Key.D2, ModifierKeys.Control),
            new HotKeyViewModel(Key.D3, ModifierKeys.Control),
            new HotKeyViewModel(Key.D4, ModifierKeys.Control),
            new HotKeyViewModel(Key.D5, ModifierKeys.Control),
        };
    }
}
