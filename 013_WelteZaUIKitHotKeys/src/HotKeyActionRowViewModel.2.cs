using WelteZa.UI.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace WelteZa.UI.Kit.HotKeys
{
    /// <summary>
    /// One row per action: a primary and a secondary combination plus further combinations. The row
    /// edits its own HotKeyCombinationSettings objects built from the model's values.
    /// </summary>
    internal class HotKeyActionRowViewModel : ExNotifyBase
    {
        private readonly HotKeyCombinationSettings primary;
        private readonly HotKeyCombinationSettings secondary;
        private readonly ActionHotKeysSettings model;
        private bool isDataValid;
        private bool isHighlighted;
        private string validationError;

        public HotKeyActionRowViewModel(ActionHotKeysSettings model)
        {
            this.model = model ?? throw new ArgumentNullException(nameof(model));

            primary = new HotKeyCombinationSettings(model.Primary.KeyboardKey, model.Primary.MouseButton, model.Primary.Modifiers);
            // Without a stored secondary, both views wrap the same settings object, so the
            // secondary field edits the primary combination.
            var otherHotkeys = primary;

            if (model.Secondary != null)
            {
                secondary = new HotKeyCombinationSettings(model.Secondary.KeyboardKey, model.Secondary.MouseButton, model.Secondary.Modifiers);
                otherHotkeys = secondary;
            }

            // A null list in the model becomes an empty list.
            OtherHotKeys = model.OtherHotKeys?.Select(x => new HotKeyCombinationSettings(x.KeyboardKey, x.MouseButton, x.Modifiers)).ToList() ?? new List<HotKeyCombinationSettings>();

            PrimaryHotKey = new HotKeyCombinationViewModel(primary);
            SecondaryHotKey = new HotKeyCombinationViewModel(otherHotkeys);

            ResetHotKeyCommand = new DelegateCommand<object>(HandleClickResetHotKeyCommand);
            ClearHotKeyCommand = new DelegateCommand<object>(HandleClickClearHotKeyCommand);

            HighlightCommand = new DelegateCommand<object>(args => HighlightCommandHandler(args));
            LostFocusCommand = new DelegateCommand<object>(args => LostFocusCommandHandler(args));

            IsDataValid = true;

            // Handlers are attached last, so the initial values raise no validation.
            PrimaryHotKey.PropertyChanged += OnHotKeyPropertyChanged;
            SecondaryHotKey.PropertyChanged += OnHotKeyPropertyChanged;
        }

        #region Public properties
        public HotKeyCombinationViewModel PrimaryHotKey { get; private set; }
        public HotKeyCombinationViewModel SecondaryHotKey { get; private set; }
        public List<HotKeyCombinationSettings> OtherHotKeys { get; }
        public HotKeyAction Action => model.Action;
        public ILocalizationKey ActionNameKey => model.Action.AsLocalizationKey();

        public Func<HotKeyAction, HotKeyViewModel, MouseButton, string> Validation { get; set; }

        public bool IsDataValid
        {
            get => isDataValid;
            set => SetProperty(ref isDataValid, value);
        }

        public bool IsHighlighted
        {
            get => isHighlighted;
            set => SetProperty(ref isHighlighted, value);
        }

        public string ValidationError
        {
            // Prefixed with the localized action name. Blank messages become empty, so the window
            // joins only real errors.
            get => string.IsNullOrWhiteSpace(validationError) ? string.Empty : $"{ActionNameKey.Localize()}: {validationError}";
            set => SetProperty(ref validationError, value);
        }

        public ICommand ResetHotKeyCommand { get; }

        public ICommand ClearHotKeyCommand { get; }

        public ICommand HighlightCommand { get; }

        public ICommand LostFocusCommand { get; }
        #endregion

        #region Internal methods
        /// <summary>
        /// Copies the model's values into this row's settings and rebuilds both views. The handlers
        /// move to the new views, so the discarded views no longer validate.
        /// </summary>
        internal void Update()
        {
            PrimaryHotKey.PropertyChanged -= OnHotKeyPropertyChanged;
            SecondaryHotKey.PropertyChanged -= OnHotKeyPropertyChanged;

            // The readonly settings objects are updated in place, not replaced.
            primary.KeyboardKey = model.Primary.KeyboardKey;
            primary.MouseButton = model.Primary.MouseButton;
            primary.Modifiers = model.Primary.Modifiers;
            PrimaryHotKey = new HotKeyCombinationViewModel(primary);

            // This mirrors the constructor: without a stored secondary, the secondary view shares
            // the primary settings.
            if (model.Secondary is null)
            {
                SecondaryHotKey = new HotKeyCombinationViewModel(primary);
            }
            else
            {
                secondary.KeyboardKey = model.Secondary.KeyboardKey;
                secondary.MouseButton = model.Secondary.MouseButton;
                secondary.Modifiers = model.Secondary.Modifiers;
                SecondaryHotKey = new HotKeyCombinationViewModel(secondary);
            }

            // Only positions present in both lists are copied. Extra entries on either side are
            // left untouched.
            using var iterator = OtherHotKeys.GetEnumerator();
            foreach (var other in model.OtherHotKeys)
            {
                if (iterator.MoveNext())
                {
                    iterator.Current.KeyboardKey = other.KeyboardKey;
                    iterator.Current.MouseButton = other.MouseButton;
                    iterator.Current.Modifiers = other.Modifiers;
                }
            }

            PrimaryHotKey.PropertyChanged += OnHotKeyPropertyChanged;
            SecondaryHotKey.PropertyChanged += OnHotKeyPropertyChanged;

            // Raised after the handlers are reattached. HotKeysCollection listens for
            // PrimaryHotKey to recheck the market sides.
            OnPropertyChanged(nameof(PrimaryHotKey));
            OnPropertyChanged(nameof(SecondaryHotKey));
        }
        #endregion

        #region Commands
        private void HandleClickResetHotKeyCommand(object args)
        {
            // Resets storage for this action only, then re-reads the row from the model.
            HotKeysStorage.Instance.ResetToDefaults(Action);
            Update();
        }
        /// <summary>
        /// Each assignment that changes a value raises a change and revalidates this row.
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
        /// Validates only the combination that changed. ValidationError holds just that result,
        /// replacing any earlier message.
        /// </summary>
        private void OnHotKeyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var validation = Validation;
            if (validation != null)
            {
                var pair = (HotKeyCombinationViewModel)sender;
                var error = validation(Action, pair.KeyboardKey, pair.MouseButton);
                pair.IsDataValid = string.IsNullOrEmpty(error);
                ValidationError = error;
            }
        }
        #endregion
    }
}
