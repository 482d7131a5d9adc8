using System;
using System.Windows.Data;

namespace TALDEZA.TaldeTro.Scheduling
{
    public class DateAdjuster : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        /// <summary>
        /// Values are the earliest original start, the new start and this event's start; shows this
        /// event shifted by the same offset. For example 9:00 moved to 14:00 turns 9:30 into
        /// "2:30:00 PM", on a 12-hour clock with AM/PM.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length == 3)
            {
                DateTime orig = (DateTime)values[0];
                DateTime newVal = (DateTime)values[1];
                DateTime adjusted = (DateTime)values[2];
                TimeSpan timeDiff = (TimeSpan)(newVal - orig);
                return adjusted.Add(timeDiff).ToString("h:mm:ss tt");
            }

            return DateTime.Now;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
