using System.Windows;
using System.Windows.Input;
using WelteZa.Components.DOM;
using WelteZa.UI.Kit;

namespace WelteZa.TradingTab;

/// <summary>
/// Code-behind of the order book templates: hands the ladder's key and mouse presses (with the
/// price of the row under the pointer) and wheel notches to the panel's order book.
/// </summary>
public partial class DomPanel : ResourceDictionary
{
    /// <summary>
    /// The key held down, sent with a mouse press so that a binding such as X + LMB matches.
    /// </summary>
    private Key heldKey;

    private static DomViewModel Dom(object sender) => ((DomPanelViewModel)((FrameworkElement)sender).DataContext).Dom;

    private void OnKeyDown(object sender, KeyEventArgs e)
    {
        // While Alt is held, WPF reports Key.System and puts the real key in SystemKey.
        heldKey = e.Key == Key.System ? e.SystemKey : e.Key;
        // A key press acts at the price of the row under the mouse pointer, as a mouse press does.
        var row = ((UIElement)sender).IsMouseOver ? (Mouse.DirectlyOver as FrameworkElement)?.DataContext as DomLevel : null;
        e.Handled = Dom(sender).Track(new TrackMouseKeyboardArgs { Key = heldKey, Modifiers = Keyboard.Modifiers }, row?.Price);
    }

    private void OnKeyUp(object sender, KeyEventArgs e) => heldKey = Key.None;

    private void OnMouseDown(object sender, MouseButtonEventArgs e)
    {
        ((UIElement)sender).Focus();
        if ((e.OriginalSource as FrameworkElement)?.DataContext is DomLevel level)
            e.Handled = Dom(sender).Track(new TrackMouseKeyboardArgs { Key = heldKey, Modifiers = Keyboard.Modifiers, MouseButton = e.ChangedButton }, level.Price);
    }

    private void OnMouseWheel(object sender, MouseWheelEventArgs e) => Dom(sender).Scroll(Math.Sign(e.Delta));
}
