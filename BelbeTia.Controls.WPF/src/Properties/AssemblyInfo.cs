using System.Windows;

// The default styles (Themes/Generic.xaml) are in this assembly; there are no per-theme styles.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
