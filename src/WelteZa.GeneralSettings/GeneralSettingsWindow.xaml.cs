/*
 * Code-behind window whose constructor only loads the XAML-defined content through
 * InitializeComponent.
 */
using WelteZa.UI.Kit;

namespace WelteZa.GeneralSettings
{
  public partial class GeneralSettingsWindow : ExToolWindow
  {
    public GeneralSettingsWindow()
    {
      InitializeComponent();
    }
  }
}
