/*
 * Converts between an enum value and a radio button's checked state, where the button's parameter
 * names one enum member; a non-string parameter yields UnsetValue.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace TALDEZA.TaldeTro.Scheduling
{
    public class RecurrenceEndConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(parameter is string))
                return DependencyProperty.UnsetValue;

            if (!Enum.IsDefined(value.GetType(), value))
                return DependencyProperty.UnsetValue;

            // True only when the bound value equals the member named by the parameter, for example
            // value AfterN with parameter "AfterN".
            return Enum.Parse(value.GetType(), parameter.ToString()).Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(parameter is string))
                return DependencyProperty.UnsetValue;

            // A button that becomes unchecked leaves the source to the newly checked one.
            if (false.Equals(value))
                return Binding.DoNothing;

            return Enum.Parse(targetType, parameter.ToString());
        }
    }
}
