using System;
using System.ComponentModel;
using System.Windows.Input;

namespace WelteZa.UI.Kit.HotKeys
{
    /// <summary>
    /// One grid row: an action with its primary and secondary editors, exposing validation and
    /// change state.
    /// </summary>
    internal class HotKeyActionRowViewModel : ExNotifyBase
    {
        private readonly ActionHotKeysSettings model;

        public HotKeyActionRowViewModel(ActionHotKeysSettings model)
        {
            this.model = model ?? throw new ArgumentNullException(nameof(model));
            this.PrimaryHotKey = new HotKeyCombinationViewModel(model.Primary);
            this.SecondaryHotKey = new HotKeyCombinationViewModel(model.Alternative);

            PrimaryHotKey.PropertyChanged += OnHotKeyPropertyChanged;
            SecondaryHotKey.PropertyChanged += OnHotKeyPropertyChanged;
        }

        public HotKeyAction Action => this.model.Action;

        public HotKeyCombinationViewModel PrimaryHotKey { get; private set; }

        public HotKeyCombinationViewModel SecondaryHotKey { get; private set; }

        public Func<HotKeyAction, HotKeyViewModel, MouseButton, string>? Validation { get; set; }

        public string ValidationError => GetValidationErrors();

        public bool HasChanges => this.model.IsChanged();

        public void Update()
        {
            this.PrimaryHotKey.Update();
            this.SecondaryHotKey.Update();

            OnPropertyChanged(nameof(this.PrimaryHotKey), nameof(this.SecondaryHotKey), nameof(this.ValidationError), nameof(this.HasChanges));
        }

        private void OnHotKeyPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            var propertyName = e.PropertyName;
            // Only key and mouse edits affect validity and change state; other properties are not
            // forwarded.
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

        /// <summary>
        /// Also sets each editor's IsDataValid flag as a side effect, so reading ValidationError
        /// refreshes the cell colours.
        /// </summary>
        private string GetValidationErrors()
        {
            if (Validation != null)
            {
                var primaryHotKeyValidationError = Validation.Invoke(Action, PrimaryHotKey.KeyboardKey, PrimaryHotKey.MouseButton);
                var secondaryHotKeyValidationError = Validation.Invoke(Action, SecondaryHotKey.KeyboardKey, SecondaryHotKey.MouseButton);

                this.PrimaryHotKey.IsDataValid = string.IsNullOrEmpty(primaryHotKeyValidationError);
                this.SecondaryHotKey.IsDataValid = string.IsNullOrEmpty(secondaryHotKeyValidationError);

                // Joins both messages and trims newlines, so one error yields no blank line. For
                // example, "A" and "" give "A".
                return string.Join('\n', primaryHotKeyValidationError, secondaryHotKeyValidationError).Trim('\n');
            }

            return string.Empty;
        }
    }
}
