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
        }
    }
}
