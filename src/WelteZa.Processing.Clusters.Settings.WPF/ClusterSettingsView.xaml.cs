/*
 * Code-behind of the cluster settings view; the constructor loads its XAML content.
 */
using System.Windows.Controls;

namespace WelteZa.Processing.Clusters.Settings.WPF
{
    public partial class ClusterSettingsView : UserControl
    {
        public ClusterSettingsView()
        {
            InitializeComponent();
        }
    }
}
