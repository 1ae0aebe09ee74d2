using System.Windows;

// CurvesControl sets DefaultStyleKey, so its template is looked up in Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
