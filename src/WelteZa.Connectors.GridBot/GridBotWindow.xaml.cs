/*
 * Code-behind for an ExToolWindow subclass whose constructor only loads the content defined in its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;
using WelteZa.Common;
using WelteZa.UI.Kit;

namespace WelteZa.Connectors.GridBot
{
    public partial class GridBotWindow : ExToolWindow
    {
        public GridBotWindow()
        {
            InitializeComponent();
        }
    }
}
