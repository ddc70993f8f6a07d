using System.Windows;

namespace WelteZa.Common.ExceptionHandler
{
    /// <summary>
    /// ExceptionHandlerWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ExceptionHandlerWindow : Window
    {
        /// <summary>
        /// Created and shown modally on the STA viewer thread; the manager sets Topmost.
        /// </summary>
        public ExceptionHandlerWindow()
        {
            InitializeComponent();
        }
    }
}
