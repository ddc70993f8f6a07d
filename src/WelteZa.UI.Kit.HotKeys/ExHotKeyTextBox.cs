/*
 * Text box that records a key press as a hot key instead of text: each key down becomes a
 * HotKeyViewModel in the Hotkey property, which binds two-way. Each change of Hotkey sets Text to
 * that hot key's string form.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WelteZa.UI.Kit.HotKeys
{
    public class ExHotKeyTextBox : ExTextBox
    {
        public static readonly DependencyProperty HotkeyProperty =
         DependencyProperty.Register("Hotkey", typeof(HotKeyViewModel), typeof(ExHotKeyTextBox),
            new FrameworkPropertyMetadata(new HotKeyViewModel(), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, HotKeyPropertyChanged));

        public ExHotKeyTextBox()
        {
            PreviewKeyDown += OnPreviewKeyDown;
        }

        public HotKeyViewModel Hotkey
        {
            get => (HotKeyViewModel)GetValue(HotkeyProperty);
            set => SetValue(HotkeyProperty, value);
        }

        private static void HotKeyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ExHotKeyTextBox)d).Text = e.NewValue?.ToString();
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handling every key blocks normal typing, so the box only ever shows combinations.
            e.Handled = true;

            var modifiers = Keyboard.Modifiers;
            var key = e.Key;
            if (key == Key.System)
            {
                // While Alt is held, WPF reports Key.System and puts the actual key in SystemKey.
                key = e.SystemKey;
            }
            if (modifiers == ModifierKeys.None && (key == Key.Delete || key == Key.Back || key == Key.Escape))
            {
                Hotkey = new HotKeyViewModel(); // Delete, Backspace or Escape clears the hot key
            }
            else
            {
                Hotkey = new HotKeyViewModel(key.Convert(), modifiers);
            }
        }
    }
}
