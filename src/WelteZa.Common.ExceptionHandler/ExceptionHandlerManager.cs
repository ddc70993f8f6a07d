/*
 * Shows the exception dialog modally on the calling thread and seeds its view model with the
 * report text. It hands back what the user edited in the description and summary fields.
 */
using System.Windows.Input;
using System.Windows.Threading;

namespace WelteZa.Common.ExceptionHandler
{
    internal class ExceptionHandlerManager
    {
        internal ICommand RestartCommand { get; set; }

        public bool ShowDialog(string message, string ex, out string userDesc, out string summary)
        {
            var window = new ExceptionHandlerWindow { Topmost = true };
            userDesc = string.Empty;
            summary = string.Empty;
            // The description field starts as the exception message, and the summary is that
            // message with a fixed bug-report prefix; the full exception text goes to ExMessage.
            window.DataContext = new ExceptionHandlerWindowViewModel
            {
                ExMessage = ex,
                UserDesc = message,
                Summary = "[WelteZa Bug Report] " + message,
                RestartCommand = RestartCommand
            };
            var isRestart = window.ShowDialog();
            var dataContext = window.DataContext as ExceptionHandlerWindowViewModel;
            if (dataContext != null)
            {
                userDesc = dataContext.UserDesc;
                summary = dataContext.Summary;
            }

            // A null result and a false result both give false; only an explicit true result
            // returns true.
            return isRestart.GetValueOrDefault();
        }
    }
}
