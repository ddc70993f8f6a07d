using System.Windows;

// Themes/Generic.xaml holds the ExBrushes style.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
