/*
 * Keeps a single hot keys window for the process and reuses it. The first call creates the window
 * with a fresh view model and shows it. Later calls bring that same window forward. Closing a
 * visible window only hides it.
 */
using System.Windows;

namespace WelteZa.UI.Kit.HotKeys
{
    public class HotKeysManager : IHotKeysManager
    {
        private static readonly IHotKeysManager ManagerInstance = new HotKeysManager();

        private HotKeysWindow? hotKeysWindow;

        private HotKeysManager()
        {
        }

        public static IHotKeysManager Instance => ManagerInstance;

        public Window ShowHotKeysWindow()
        {
            // The same window instance and its view model are returned, not a new one.
            if (hotKeysWindow != null)
            {
                hotKeysWindow.ForceActivate();

                return hotKeysWindow;
            }

            hotKeysWindow = new HotKeysWindow();

            var windowVM = new HotKeysWindowViewModel();
            hotKeysWindow.DataContext = windowVM;

            hotKeysWindow.Loaded += (_, _) =>
            {
                hotKeysWindow.Closing += (_, e) =>
                {
                    // Respects a cancellation made by another Closing handler. A visible window is
                    // hidden instead of closed, so the cached reference stays usable. A window
                    // that is not visible is allowed to close.
                    if (e.Cancel)
                    {
                        return;
                    }

                    if (hotKeysWindow.Visibility == Visibility.Visible)
                    {
                        e.Cancel = true;
                        hotKeysWindow.Hide();
                    }
                };
            };

            hotKeysWindow.Show();

            return hotKeysWindow;
        }
    }
}
