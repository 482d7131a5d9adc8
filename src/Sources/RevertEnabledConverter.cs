/*
 * Multi-binding converter that enables the revert controls when RevertOnExecute is true or a
 * revert timeout other than None is set. It returns false unless exactly two values are bound, and
 * it converts one way only.
 */
using TALDEZA.TaldeTro;
using System;
using System.Windows.Data;

namespace TALDEZA.TaldeTro.Sources
{
    public class RevertEnabledConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length == 2)
            {
                var revert = values[0] as Nullable<bool>;
                // A null or non-TimeOut value yields null, which counts as no timeout.
                var timeout = values[1] as Nullable<TimeOut> ;

                return (revert == true) 
                    || (timeout.HasValue && timeout != TimeOut.None);
            }
            else
            {
                return false;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
