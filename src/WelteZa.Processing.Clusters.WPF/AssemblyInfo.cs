using System.Windows;

// Themes/Generic.xaml holds the ExBrushes and ExClusterSuite styles.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
