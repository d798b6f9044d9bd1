// Stand-in for HelixToolkit.Wpf's assembly attributes: maps the th3D: XAML namespace.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://helix-toolkit.org/wpf", "HelixToolkit.Wpf")]
