/*
 * Binds one stored combination of keyboard keys and mouse button to the UI. The mouse button is
 * read from and written to the settings model directly. The keyboard part is cached as an
 * immutable HotKeyViewModel, and its key and modifiers are copied into the model on each change.
 * If the model is changed elsewhere, Update must be called to rebuild that cache and notify both
 * properties.
 */
using WelteZa.UI.Kit;
using System;

namespace WelteZa.UI.Kit.HotKeys
{
    class HotKeyCombinationViewModel: ExNotifyBase
    {
        private readonly HotKeyCombinationSettings model;
        private HotKeyViewModel hotKey;
        private bool isDataValid = true;

        public HotKeyCombinationViewModel(HotKeyCombinationSettings model)
        {
            // A null model is rejected at once, because every property reads it.
            this.model = model ?? throw new ArgumentNullException(nameof(model));
            hotKey = new(model.KeyboardKey, model.Modifiers);
        }

        public bool IsDataValid
        {
            get => isDataValid;
            set
            {
                if (isDataValid != value)
                {
                    isDataValid = value;
                    OnPropertyChanged(nameof(IsDataValid));
                }
            }
        }

        public MouseButton MouseButton
        {
            get => model.MouseButton;
            set
            {
                if (model.MouseButton != value)
                {
                    model.MouseButton = value;
                    OnPropertyChanged(nameof(MouseButton));
                }
            }
        }

        public HotKeyViewModel KeyboardKey
        {
            get => hotKey;
            set
            {
                // Comparison is by value, so assigning an equal instance raises no notice. The
                // value must not be null, because its Key and Modifiers are read next.
                if (hotKey.Equals(value) == false)
                {
                    hotKey = value;
                    model.KeyboardKey = hotKey.Key;
                    model.Modifiers = hotKey.Modifiers;
                    OnPropertyChanged(nameof(KeyboardKey));
                }
            }
        }

        public void Update()
        {
            hotKey = new HotKeyViewModel(model.KeyboardKey, model.Modifiers);
            OnPropertyChanged(nameof(KeyboardKey), nameof(MouseButton));
        }

        public override bool Equals(object obj)
        {
            // Equality is delegated to the settings models, not to the cached hot key.
            return obj is HotKeyCombinationViewModel v && model.Equals(v.model);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(KeyboardKey, MouseButton);
        }
    }
}
