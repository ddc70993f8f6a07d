/*
 * Code-behind for a resource dictionary; the constructor adds no logic.
 */
using System.Windows;

namespace WelteZa.UI.Kit.HotKeys
{
    public partial class HotKeyControl : ResourceDictionary
    {
        public HotKeyControl()
        {
        }
    }
}
