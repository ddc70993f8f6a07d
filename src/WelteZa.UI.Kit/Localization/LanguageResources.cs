using System.Collections;
using System.Runtime.CompilerServices;
using System.Windows;

namespace WelteZa.UI.Localization
{
    /// <summary>
    /// WPF side of LanguageService: merges each registered dictionary of the current language into
    /// Application.Current.Resources, so views bind its texts as resources, and hands its texts to
    /// LanguageService for Localize. Dictionaries registered before the application exists are
    /// merged with the next registration.
    /// </summary>
    internal static class LanguageResources
    {
        private static int merged;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Merge()
        {
            var app = Application.Current;

            if (app == null)
                return;

            if (!app.Dispatcher.CheckAccess())
            {
                app.Dispatcher.BeginInvoke(new Action(Merge));
                return;
            }

            var service = LanguageService.Current;
            var uris = service.Dictionaries;

            for (; merged < uris.Count; merged++)
            {
                if (!service.IsCurrent(uris[merged]))
                    continue;

                var dictionary = new ResourceDictionary { Source = new Uri(uris[merged], UriKind.Relative) };

                app.Resources.MergedDictionaries.Add(dictionary);

                foreach (DictionaryEntry entry in dictionary)
                {
                    if (entry.Key is string name && entry.Value is string text)
                        service.SetText(name, text);
                }
            }
        }
    }
}
