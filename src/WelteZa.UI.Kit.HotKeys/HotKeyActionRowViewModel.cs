/*
 * Presents one action's two combinations, primary and alternative, as editable rows with reset,
 * clear and highlight commands. Each combination is wrapped in its own view model. Edits there
 * feed back here through PropertyChanged and re-raise ValidationError, HasChanges and the changed
 * combination property, so the view recomputes them. Validation is an optional delegate set by the
 * owner. Reading ValidationError runs it and also marks each combination valid or invalid, so the
 * error text and the IsDataValid flags change together.
 */
using WelteZa.UI.Localization;
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace WelteZa.UI.Kit.HotKeys
{
    internal class HotKeyActionRowViewModel : ExNotifyBase
    {
        private readonly ActionHotKeysSettings model;
        private bool isHighlighted;

        public HotKeyActionRowViewModel(ActionHotKeysSettings model)
        {
            // The model is shared with the storage singleton, so reset and change tracking read
            // and write the same settings object that the row displays.
            this.model = model ?? throw new ArgumentNullException(nameof(model));
            this.PrimaryHotKey = new HotKeyCombinationViewModel(model.Primary);
            this.SecondaryHotKey = new HotKeyCombinationViewModel(model.Alternative);

            ResetHotKeyCommand = new DelegateCommand<object>(HandleClickResetHotKeyCommand);
            ClearHotKeyCommand = new DelegateCommand<object>(HandleClickClearHotKeyCommand);

            HighlightCommand = new DelegateCommand<object>(args => HighlightCommandHandler(args));
            LostFocusCommand = new DelegateCommand<object>(args => LostFocusCommandHandler(args));

            // Without these subscriptions, typing a new combination would not refresh
            // ValidationError or HasChanges in the view.
            PrimaryHotKey.PropertyChanged += OnHotKeyPropertyChanged;
            SecondaryHotKey.PropertyChanged += OnHotKeyPropertyChanged;
        }

        #region Public properties
        public HotKeyAction Action => this.model.Action;

        public ILocalizationKey ActionNameKey => model.Action.AsLocalizationKey();

        public HotKeyCombinationViewModel PrimaryHotKey { get; private set; }

        public HotKeyCombinationViewModel SecondaryHotKey { get; private set; }

        /// <summary>
        /// Receives the action, one combination's key and its mouse button, and returns an error
        /// text. An empty or null result means that combination is valid. When this is null, every
        /// combination is left as it is and no error is shown.
        /// </summary>
        public Func<HotKeyAction, HotKeyViewModel, MouseButton, string>? Validation { get; set; }

        public bool IsHighlighted
        {
            get => isHighlighted;
            set => SetProperty(ref isHighlighted, value);
        }

        public string ValidationError
        {
            get
            {
                // Computed on every read, never cached. For example, with only a primary error "E"
                // this yields the localized action name, a colon, then "E".
                var validationError = GetValidationErrors();
                return string.IsNullOrWhiteSpace(validationError) ? string.Empty : $"{ActionNameKey.Localize()}: {validationError}";
            }
        }

        public bool HasChanges => this.model.IsChanged();

        public ICommand ResetHotKeyCommand { get; }

        public ICommand ClearHotKeyCommand { get; }

        public ICommand HighlightCommand { get; }

        public ICommand LostFocusCommand { get; }
        #endregion

        public void Update()
        {
            this.PrimaryHotKey.Update();
            this.SecondaryHotKey.Update();

            OnPropertyChanged(nameof(this.PrimaryHotKey), nameof(this.SecondaryHotKey), nameof(this.ValidationError), nameof(this.HasChanges));
        }

        #region Commands
        /// <summary>
        /// Writes the defaults into the shared model through the storage singleton without saving,
        /// then refreshes both combination view models and the dependent properties.
        /// </summary>
        private void HandleClickResetHotKeyCommand(object args)
        {
            HotKeysStorage.Instance.ResetToDefaults(Action);
            Update();
        }

        /// <summary>
        /// Sets both combinations to no key, no modifiers and no mouse button. Change notifications
        /// from the combination view models then reach OnHotKeyPropertyChanged.
        /// </summary>
        private void HandleClickClearHotKeyCommand(object args)
        {
            PrimaryHotKey.KeyboardKey = new HotKeyViewModel(Key.None, ModifierKeys.None);
            PrimaryHotKey.MouseButton = MouseButton.No;
            SecondaryHotKey.KeyboardKey = new HotKeyViewModel(Key.None, ModifierKeys.None);
            SecondaryHotKey.MouseButton = MouseButton.No;
        }

        private void HighlightCommandHandler(object args)
        {
            IsHighlighted = true;
        }

        private void LostFocusCommandHandler(object args)
        {
            IsHighlighted = false;
        }
        #endregion

        #region Handlers
        /// <summary>
        /// Only KeyboardKey and MouseButton changes count. Other properties, such as IsDataValid
        /// set during validation, are ignored, so reading ValidationError does not set off another
        /// round of notifications.
        /// </summary>
        private void OnHotKeyPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            var propertyName = e.PropertyName;
            if (propertyName == nameof(HotKeyCombinationViewModel.KeyboardKey) ||
                propertyName == nameof(HotKeyCombinationViewModel.MouseButton))
            {
                OnPropertyChanged(nameof(this.ValidationError), nameof(this.HasChanges));
                if (sender == PrimaryHotKey)
                {
                    OnPropertyChanged(nameof(this.PrimaryHotKey));
                }
                else if (sender == SecondaryHotKey)
                {
                    OnPropertyChanged(nameof(this.SecondaryHotKey));
                }
            }
        }
        #endregion

        /// <summary>
        /// Both combinations are always validated so that each IsDataValid flag is set. Join and
        /// Trim drop empty parts: a primary error "A" with an empty secondary joins to "A\n" and
        /// trims to "A". Two empty results give "\n", which trims to an empty string.
        /// </summary>
        private string GetValidationErrors()
        {
            if (Validation != null)
            {
                var primaryHotKeyValidationError = Validation.Invoke(Action, PrimaryHotKey.KeyboardKey, PrimaryHotKey.MouseButton);
                var secondaryHotKeyValidationError = Validation.Invoke(Action, SecondaryHotKey.KeyboardKey, SecondaryHotKey.MouseButton);

                this.PrimaryHotKey.IsDataValid = string.IsNullOrEmpty(primaryHotKeyValidationError);
                this.SecondaryHotKey.IsDataValid = string.IsNullOrEmpty(secondaryHotKeyValidationError);

                return string.Join('\n', primaryHotKeyValidationError, secondaryHotKeyValidationError).Trim('\n');
            }

            return string.Empty;
        }
    }
}
