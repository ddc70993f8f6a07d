/*
 * Maps WPF key, modifier and optional WPF mouse button input to a HotKeyAction, plus two flags.
 */
using System.Windows.Input;

namespace WelteZa.UI.Kit.HotKeys
{
    public interface IHotKeysService
    {
        HotKeyAction GetAction(Key key, ModifierKeys modifiers, System.Windows.Input.MouseButton? mouseKey);
        bool? IsMarketBuyAsk { get; }
        bool IsLimitShared { get; }
    }
}
