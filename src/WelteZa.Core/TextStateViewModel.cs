using WelteZa.UI.Kit;
using WelteZa.UI.Localization;

namespace WelteZa.Core
{
    /// <summary>
    /// A tab header that shows a localized text.
    /// </summary>
    public class TextStateViewModel : ExNotifyBase
    {
        public TextStateViewModel(ILocalizationKey textKey)
        {
            TextKey = textKey;
        }

        public ILocalizationKey TextKey { get; }

        public string Text => TextKey.Localize();
    }
}
