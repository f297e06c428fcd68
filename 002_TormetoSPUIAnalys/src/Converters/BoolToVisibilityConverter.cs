/*
 * Maps a bool binding to Visibility: true gives Visible and false gives Collapsed, or the reverse
 * when the converter parameter is the string "Inverse". ConvertBack throws, so it works in one
 * direction only.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Tormeto.SP.UI.Analys.Converters
{
    public class BoolToVisibilityConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // A null parameter selects normal mode. The value must be a boxed bool, or the cast
            // throws.
            if (parameter == null)
            {
                // standard converter mode
                return (bool)value ? Visibility.Visible : Visibility.Collapsed;
            }
            else if (parameter.ToString() == "Inverse")
            {
                // inverse converter mode
                return (bool)value ? Visibility.Collapsed : Visibility.Visible;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
