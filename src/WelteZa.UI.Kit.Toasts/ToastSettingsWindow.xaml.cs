using System.Windows.Controls;


namespace WelteZa.UI.Kit.Toasts;

/// <summary>
/// Форма настроек уведомления
/// </summary>
public partial class ToastSettingsWindow : ExToolWindow
{
    /// <summary>
    /// Создает экземпляр окна
    /// </summary>
    public ToastSettingsWindow()
    {
        // Loads this window's XAML markup; without this call the markup is never applied.
        InitializeComponent();
    }    
}
