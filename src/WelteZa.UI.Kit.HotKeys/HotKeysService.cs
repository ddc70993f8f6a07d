/*
 * Answers which configured action a key, modifier and mouse input triggers, reading combinations
 * from the storage singleton. It also passes through the storage's shared-combination flags for
 * limit and market orders.
 */
using System.Windows.Input;

namespace WelteZa.UI.Kit.HotKeys
{
    public class HotKeysService : IHotKeysService
    {
        private static readonly HotKeysService ServiceInstance = new HotKeysService();

        private readonly HotKeysStorage hotKeysStorage = HotKeysStorage.Instance;

        private HotKeysService()
        {
        }

        public static IHotKeysService Instance => ServiceInstance;

        public bool? IsMarketBuyAsk => hotKeysStorage.IsMarketBuyAsk;

        public bool IsLimitShared => hotKeysStorage.IsLimitShared;

        public HotKeyAction GetAction(Key key, ModifierKeys modifiers, System.Windows.Input.MouseButton? windowsMouseButton)
        {
            // Both inputs are normalized first. For example, Ctrl+LeftCtrl with no mouse button
            // becomes Key.None with Control and MouseButton.No. That is not empty, so it is still
            // searched.
            MouseButton mouseButton = Convert(windowsMouseButton);
            key = key.Convert();
            if (key == Key.None && modifiers == ModifierKeys.None && mouseButton == MouseButton.No)
            {
                return HotKeyAction.None;
            }

            // The first action whose primary or alternative combination matches exactly wins.
            // Combinations that several actions share, such as the default left click for both
            // limit orders, therefore resolve to only one action here.
            foreach (var item in hotKeysStorage)
            {
                if (item.Primary.Equals(key, modifiers, mouseButton) || item.Alternative.Equals(key, modifiers, mouseButton))
                {
                    return item.Action;
                }
            }

            return HotKeyAction.None;
        }

        private MouseButton Convert(System.Windows.Input.MouseButton? windowsMouseButton)
        {
            if (windowsMouseButton == null)
            {
                return MouseButton.No;
            }

            // Only left and right buttons map. Middle and extra buttons become MouseButton.No and
            // so match as a keyboard-only input.
            switch (windowsMouseButton.Value)
            {
                case System.Windows.Input.MouseButton.Left:
                    return MouseButton.LMB;
                case System.Windows.Input.MouseButton.Right:
                    return MouseButton.RMB;
                default:
                    return MouseButton.No;
            }
        }
    }
}
