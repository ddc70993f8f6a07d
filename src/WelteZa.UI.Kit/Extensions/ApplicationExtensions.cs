using System;
using System.Windows;

namespace WelteZa.Extensions
{
    public static class ApplicationExtensions
    {
        /// <summary>
        /// Merges the resource dictionary at the pack URI, such as
        /// "/Assembly;component/Views/View.xaml", into the application's resources.
        /// </summary>
        public static void MergeResource(this Application application, string uri)
        {
            application.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri(uri, UriKind.RelativeOrAbsolute) });
        }
    }
}
