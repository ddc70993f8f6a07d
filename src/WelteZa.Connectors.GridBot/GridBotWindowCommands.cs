using System;
using System.Windows;
using WelteZa.UI.Kit;


namespace WelteZa.Connectors.GridBot
{
    public class GridBotOpenCommand : System.Windows.Input.ICommand
    {
        // Created at the first open, so that making the command loads no window.
        private GridBotWindow? window;
        public event EventHandler? CanExecuteChanged;

        public bool CanExecute(object? parameter)
        {
            return true;
        }

        public void Execute(object? parameter)
        {
            ShowWindow();
        }

        private void ShowWindow()
        {

            // Each open discards earlier state with a new view model; the window is reused per
            // command instance until it is closed, since a closed window can't be shown again.
            if (window == null)
            {
                window = new GridBotWindow();
                window.Closed += (s, a) => window = null;
            }
            window.DataContext = new GridBotViewModel();
            window.Show();
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public class GridBotSettingsWindowCommand : System.Windows.Input.ICommand
    {
        private GridBotSettingsWindowCommand() { }

        public static readonly System.Windows.Input.ICommand Instance = new GridBotSettingsWindowCommand();

        private static GridBotSettingsWindow? window;

        public event EventHandler? CanExecuteChanged;

        public bool CanExecute(object? parameter)
        {
            // True when no window exists yet or it is hidden.
            return window?.IsVisible != true;
        }

        public void Execute(object? parameter)
        {
            ShowWindow();
        }

        private void ShowWindow()
        {
            if (window == null)
            {
                window = new GridBotSettingsWindow();
                // Raising on each visibility change makes bound controls re-query CanExecute,
                // enabling the command once hidden.
                window.IsVisibleChanged += (s, a) =>
                {
                    CanExecuteChanged?.Invoke(this, EventArgs.Empty);
                };
                window.DataContext = new GridBotSettingsWindowViewModel();
                // Cancelling the close and hiding instead keeps the single window and its view
                // model alive for reuse.
                window.Closing += (s, a) =>
                {
                    window.Hide();
                    a.Cancel = true;
                };
            }
            window.ForceActivate();
        }
    }
}
