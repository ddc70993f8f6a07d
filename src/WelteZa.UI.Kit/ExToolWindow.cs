using System.Windows;

namespace WelteZa.UI.Kit
{
    /// <summary>
    /// Base of the tool windows. A DataContext that is an IHostVisual of this window gets the
    /// window handed over, so the view model can close it.
    /// </summary>
    public class ExToolWindow : Window
    {
        public ExToolWindow()
        {
            WindowStyle = WindowStyle.ToolWindow;
            DataContextChanged += (_, e) => (e.NewValue as IHostVisual<ExToolWindow>)?.AttachControl(this);
        }

        /// <summary>
        /// Shows the window, restores it when minimized, brings it to front and activates it.
        /// </summary>
        public void ForceActivate()
        {
            Show();
            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
            }

            // Toggling Topmost raises the window above the others without keeping it on top.
            Topmost = true;
            Topmost = false;
            Activate();
        }
    }
}
