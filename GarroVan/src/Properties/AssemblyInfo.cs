using System.Windows;

// The default styles of the lookless controls (LabeledTextBox, LabeledNumericTextBox,
// LabeledComboBox) are in Themes/Generic.xaml of this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
