/*
 * Immutable key plus modifier set, compared by value and printed with modifiers in a fixed Ctrl,
 * Shift, Alt, Win order. For example, Shift and Ctrl pressed with F5 prints "Ctrl+Shift+F5".
 */
using System.Text;
using System.Windows.Input;

namespace WelteZa.UI.Kit.HotKeys
{
    public class HotKeyViewModel
    {
        public HotKeyViewModel(Key key, ModifierKeys modifiers)
        {
            Key = key;
            Modifiers = modifiers;
        }

        public HotKeyViewModel() : this(Key.None, ModifierKeys.None)
        {
        }

        #region Public properties
        public Key Key { get; }

        public ModifierKeys Modifiers { get; }

        /// <summary>
        /// The parameterless constructor yields this state, which stands for no hot key.
        /// </summary>
        public bool IsEmpty => Key == Key.None && Modifiers == ModifierKeys.None;
        #endregion

        #region Public methods
        public override bool Equals(object obj)
        {
            return obj is HotKeyViewModel v && Equals(v.Key, Key) && Equals(v.Modifiers, Modifiers);
        }

        public override int GetHashCode()
        {
            return Key.GetHashCode() ^ Modifiers.GetHashCode();
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            if (Modifiers.HasFlag(ModifierKeys.Control)) sb.Append("Ctrl+");
            if (Modifiers.HasFlag(ModifierKeys.Shift)) sb.Append("Shift+");
            if (Modifiers.HasFlag(ModifierKeys.Alt)) sb.Append("Alt+");
            if (Modifiers.HasFlag(ModifierKeys.Windows)) sb.Append("Win+");
            // With no key, the trailing plus is trimmed: Ctrl alone prints "Ctrl", and an empty
            // hot key prints an empty string.
            if (Key == Key.None) return sb.ToString().TrimEnd('+');
            return sb.Append(Key).ToString();
        }
        #endregion
    }
}
