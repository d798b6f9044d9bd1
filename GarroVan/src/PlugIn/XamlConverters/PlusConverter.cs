using System;
using System.Globalization;
using System.Windows.Data;

namespace GarroVan.PlugIn.XamlConverters
{
    /// <summary>
    /// true when the bound value is there (not null), false otherwise. One-way only.
    /// </summary>
    public sealed class PlusConverter : IValueConverter
    {
        public static PlusConverter Instance { get; } = new PlusConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
