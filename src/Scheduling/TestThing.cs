/*
 * Value converter that ignores its input, target type, parameter and culture and always returns
 * Visibility.Visible; converting back throws NotImplementedException.
 */
using System;
using System.Windows.Data;

namespace TALDEZA.TaldeTro.Scheduling
{
    public class TestThing : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Windows.Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
