using System.Windows.Controls;

namespace WelteZa.UI.Kit
{
    /// <summary>
    /// Data grid of the kit.
    /// </summary>
    public class ExDataGrid : DataGrid
    {
    }
}
