using System;
using System.Windows.Input;

namespace WelteZa.UI.Kit
{
    /// <summary>
    /// A key or mouse press with the modifiers held at that moment; MouseButton is null for a
    /// keyboard press.
    /// </summary>
    public class TrackMouseKeyboardArgs : EventArgs
    {
        public Key Key { get; init; }

        public ModifierKeys Modifiers { get; init; }

        public MouseButton? MouseButton { get; init; }
    }
}
