/*
 * View model the exception dialog binds to. It holds the editable summary and description, the
 * exception text, and the restart and copy commands, and raises PropertyChanged so bindings
 * refresh.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace WelteZa.Common.ExceptionHandler
{
    internal class ExceptionHandlerWindowViewModel :INotifyPropertyChanged
    {
        /// <summary>
        /// There is one instance for the view model's lifetime, and CopyCommand always returns it,
        /// so its enabled state tracks ExMessage.
        /// </summary>
        private readonly CopyClipboardCommand copyClipboardCommand = new CopyClipboardCommand();

        public event PropertyChangedEventHandler? PropertyChanged;
        private string summary;
        public string Summary
        {
            get => summary;
            set
            {
                // Unlike UserDesc, this raises PropertyChanged even when the value is unchanged.
                summary = value;
                NotifyPropertyChanged(nameof(Summary));
            }
        }
        private string exMessage ;
        public string ExMessage
        {
            get => exMessage ;
            set
            {
                exMessage  = value;
                // Forwarding the text keeps the copy command enabled only while there is non-blank
                // exception text to copy.
                copyClipboardCommand.Text = exMessage ;
                NotifyPropertyChanged(nameof(ExMessage));
            }
        }

        private string userDesc ;
        public string UserDesc
        {
            get => userDesc;
            set
            {
                if (userDesc != value)
                {
                    userDesc = value;
                    NotifyPropertyChanged(nameof(UserDesc));
                }
            }
        }

        public ICommand RestartCommand { get; set; }

        public ICommand CopyCommand => copyClipboardCommand;


        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
