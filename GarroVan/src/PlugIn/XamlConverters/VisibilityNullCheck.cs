/*
 * Shows an element when the bound value is present. Null or an empty string collapses it, and
 * anything else, including a whitespace string, makes it visible.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarroVan.PlugIn.XamlConverters
{
    public class VisibilityNullCheck : IValueConverter
    {
        public VisibilityNullCheck()
        { }

        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string strVal)
            {
                return strVal != string.Empty ? Visibility.Visible : Visibility.Collapsed;
            }

            return value != null ? Visibility.Visible : Visibility.Collapsed;
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Always Visible, whatever the input.
            return Visibility.Visible;
        }
    }
}
