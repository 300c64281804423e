/*
 * A binding converter that shows a DateTime as a year/month/day date and any other value, null
 * included, as an empty string; converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TalkApp2BothNew.Converters
{
    class DateTimeToFormatDayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The separator each "/" stands for comes from the current culture, not the culture
            // parameter; month and day are zero-padded.
            return value is DateTime dateTime ? dateTime.ToString("yyyy/MM/dd") : "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
