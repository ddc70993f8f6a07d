/*
 * Backs the dialog's copy button: an ICommand that puts its Text on the clipboard. It reports
 * itself executable only while Text holds non-whitespace characters, and raises CanExecuteChanged
 * when Text changes so bound buttons re-query it.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace WelteZa.Common.ExceptionHandler
{

    internal class CopyClipboardCommand : ICommand
    {
        private string text;

        public string Text
        {
            get => text;
            set
            {
                // Only a real change raises the event, so assigning the same text again is silent.
                if (text != value)
                {
                    text = value;
                    RaiseCanExecuteChanged();
                }
            }
        }

        public bool CanExecute(object parameter)
        {
            return !string.IsNullOrWhiteSpace(text);
        }

        public void Execute(object parameter)
        {
            Clipboard.SetText(text);
        }
        public event EventHandler? CanExecuteChanged;

        private void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
