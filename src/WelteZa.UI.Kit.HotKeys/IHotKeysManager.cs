/*
 * Contract for showing the hot-keys window; the caller receives the Window.
 */
using System.Windows;

namespace WelteZa.UI.Kit.HotKeys
{
    public interface IHotKeysManager
    {
        Window ShowHotKeysWindow();
    }
}
