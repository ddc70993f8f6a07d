using System.Windows;
using System.Windows.Input;
using WelteZa.Common;
using WelteZa.UI.Kit;
using Key = System.Windows.Input.Key;

namespace WelteZa.UI.Kit.HotKeys
{
    /// <summary>
    /// Interaction logic for HotKeysWindow.xaml
    /// </summary>
    public partial class HotKeysWindow : ExToolWindow
    {

        /// <summary>
        /// Runs once, before the first window's constructor, so texts are ready before layout
        /// loads.
        /// </summary>
        static HotKeysWindow()
        {
            LanguageHotKeysWindowKeys.Init();
        }

        public HotKeysWindow() : base()
        {
            InitializeComponent();

            // Closing runs the view model's ClosingCommand, which may cancel it; a row is
            // highlighted while one of its editors holds the focus.
            Closing += (_, e) => (DataContext as HotKeysWindowViewModel)?.ClosingCommand.Execute(e);
            AddHandler(Keyboard.GotKeyboardFocusEvent, new KeyboardFocusChangedEventHandler((_, e) => GetRow(e)?.HighlightCommand.Execute(null)));
            AddHandler(Keyboard.LostKeyboardFocusEvent, new KeyboardFocusChangedEventHandler((_, e) => GetRow(e)?.LostFocusCommand.Execute(null)));
        }

        private static HotKeyActionRowViewModel? GetRow(RoutedEventArgs e) => (e.OriginalSource as FrameworkElement)?.DataContext as HotKeyActionRowViewModel;

        private void OnCancelClick(object sender, RoutedEventArgs e) => Close();
    }
}
