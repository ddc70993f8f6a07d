/*
 * Code-behind of the shell window; the constructor only loads its XAML content.
 */
using System.Windows;

namespace WelteZa.Application
{
    public partial class ShellWindow : Window
    {
        public ShellWindow()
        {
            InitializeComponent();
        }
    }
}
