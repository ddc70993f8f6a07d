using System.Windows;

namespace WelteZa.UI.Kit.Dialogs
{
    /// <summary>
    /// Asks the user through message boxes.
    /// </summary>
    public class DialogService
    {
        private DialogService()
        {
        }

        public static DialogService Instance { get; } = new();

        /// <summary>
        /// True when the user answers Yes.
        /// </summary>
        public bool Question(string text)
            => MessageBox.Show(text, Application.Current?.MainWindow?.Title ?? string.Empty, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
    }
}
