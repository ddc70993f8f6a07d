using System.Windows.Controls;

namespace WelteZa.UI.Kit
{
    /// <summary>
    /// Text box of the kit; the base of the special input boxes.
    /// </summary>
    public class ExTextBox : TextBox
    {
    }
}
