using System.Windows.Input;

namespace WelteZa.GeneralSettings
{
    /// <summary>
    /// Opens the general settings window, or brings the open one to front.
    /// </summary>
    public class GeneralSettingsWindowCommand : ICommand
    {
        // Created at the first open, so that making the command loads no window.
        private GeneralSettingsWindow? window;

        public event EventHandler? CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object? parameter) => true;

        public void Execute(object? parameter)
        {
            if (window == null)
            {
                window = new GeneralSettingsWindow { DataContext = new GeneralSettingsViewModel() };
                window.Closed += (_, _) => window = null;
            }

            window.ForceActivate();
        }
    }
}
