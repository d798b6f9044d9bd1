// Stand-in for OxyPlot.Wpf's assembly attributes: maps the oxy: XAML namespace.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]
