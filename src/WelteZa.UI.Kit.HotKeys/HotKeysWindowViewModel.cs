/*
 * Drives the hot-key settings window. It exposes the row collections, joins all row validation
 * messages into one string, and enables Apply only when there are no messages and storage reports
 * a changed entry. Restore defaults, apply and closing act on HotKeysStorage and then raise
 * notices for ValidationErrors and IsApplyEnabled, because both are computed on each read. Closing
 * with unsaved changes asks the user, then either reverts storage and refreshes the rows or
 * cancels the close.
 */
using WelteZa.Common;
using WelteZa.UI.Kit.Dialogs;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace WelteZa.UI.Kit.HotKeys
{
    internal class HotKeysWindowViewModel : ExNotifyBase
    {
        private readonly HotKeysStorage hotKeysStorage = HotKeysStorage.Instance;
        private readonly HotKeysCollection hotKeyRowsCollection = new();
        private string errorEmpty = string.Empty;

        public HotKeysWindowViewModel()
        {
            hotKeyRowsCollection.SubscribeValidationErrors(ValidationErrorsHandler);

            RestoreDefaultCommand = new DelegateCommand(RestoreDefaultCommandHandler);
            ApplyCommand = new DelegateCommand(ApplyCommandHandler);
            ClosingCommand = new DelegateCommand<object>(args => ClosingCommandHandler(args));
        }

        #region Public properties
        public ICommand ApplyCommand { get; }

        public ICommand RestoreDefaultCommand { get; }

        public ICommand ClosingCommand { get; }

        /// <summary>
        /// Computed on each read, so every handler that can change errors or storage must raise a
        /// notice for it.
        /// </summary>
        public bool IsApplyEnabled => string.IsNullOrEmpty(ValidationErrors) && HasChanges;

        public string ValidationErrors
        {
            get
            {
                var errors = hotKeyRowsCollection.AllHotKeyActions.Select(p => p.ValidationError).ToList();
                // Empty messages are dropped and the rest are joined with newlines; for example,
                // rows with "A", "" and "B" give "A\nB".
                return string.Join('\n', errors.Where(x => !string.IsNullOrEmpty(x))) + errorEmpty;
            }
        }

        public IEnumerable<HotKeyMainActionRowViewModel> MainHotKeyActions => hotKeyRowsCollection.MainHotKeyActions;

        public IEnumerable<HotKeyActionRowViewModel> OtherHotKeyActions => hotKeyRowsCollection.OtherHotKeyActions;
        #endregion

        #region Private methods
        /// <summary>
        /// True when any stored entry reports a change; both Apply and the close prompt depend on
        /// it.
        /// </summary>
        private bool HasChanges => hotKeysStorage.Any(x => x.IsChanged());
        #endregion

        #region Handlers
        private void ValidationErrorsHandler()
        {
            OnPropertyChanged(nameof(ValidationErrors));
            OnPropertyChanged(nameof(IsApplyEnabled));
        }

        private void RestoreDefaultCommandHandler()
        {
            hotKeysStorage.ResetToDefaults();
            // Each row's Update is called after storage changes, because the rows cache their
            // combinations.
            hotKeyRowsCollection.AllHotKeyActions.ForEach(row => row.Update());

            OnPropertyChanged(nameof(ValidationErrors));
            OnPropertyChanged(nameof(IsApplyEnabled));
        }

        private void ApplyCommandHandler()
        {
            hotKeysStorage.SaveChanges();

            OnPropertyChanged(nameof(ValidationErrors));
            OnPropertyChanged(nameof(IsApplyEnabled));
        }

        private void ClosingCommandHandler(object args)
        {
            // The argument must be the window's CancelEventArgs, or the cast throws; setting
            // Cancel keeps the window open.
            var e = (CancelEventArgs)args;
            if (HasChanges)
            {
                // A yes answer discards the unsaved edits and lets the window close; any other
                // answer cancels the close.
                if (DialogService.Instance.Question(LanguageHotKeysWindowKeys.ConfirmationMessageKey.Localize()))
                {
                    hotKeysStorage.RevertChanges();
                    hotKeyRowsCollection.AllHotKeyActions.ForEach(row => row.Update());

                    OnPropertyChanged(nameof(ValidationErrors));
                    OnPropertyChanged(nameof(IsApplyEnabled));
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }
        #endregion
    }
}
