/*
 * Resolves a captured mouse or keyboard event to a hot key action through the hot key service
 * singleton, and treats modifier, Windows, Apps and Clear keys as no key at all.
 */
using System.Windows.Input;

namespace WelteZa.UI.Kit.HotKeys
{
    public static class HotKeyActionTypeExtensions
    {
        public static HotKeyAction ToHotKeyActionType(this TrackMouseKeyboardArgs source)
        {
            return HotKeysService.Instance.GetAction(source.Key, source.Modifiers, source.MouseButton);
        }
    }

    internal static class KeyExtensions
    {
        internal static Key Convert(this Key key)
        {
            // A lone Ctrl press arrives as LeftCtrl and becomes Key.None, so only its ModifierKeys
            // flag counts when matching.
            return (key == Key.LeftAlt || key == Key.RightAlt
                    || key == Key.LeftCtrl || key == Key.RightCtrl
                    || key == Key.LeftShift || key == Key.RightShift
                    || key == Key.Clear || key == Key.OemClear
                    || key == Key.LWin || key == Key.RWin
                    || key == Key.Apps) ? Key.None : key;
        }
    }
}
