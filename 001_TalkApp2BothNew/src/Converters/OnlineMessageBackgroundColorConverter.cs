/*
 * Xamarin.Forms value converters that style chat messages and notification text from a bound
 * value. The five OnlineMessage converters cast the value to MsgFrom and choose between two
 * results by whether it equals 會員. A 會員 message gets a blue bubble, light-blue time text, white
 * text, right alignment and a wide left margin; any other sender gets the opposite styling on the
 * left. The two TalkNotification converters only test whether the value is null. Every ConvertBack
 * throws, so bindings must be one-way, and a null value fails the MsgFrom cast.
 */
using System;
using System.Globalization;
using TalkApp2BothNew.Enums;
using Xamarin.Forms;

namespace TalkApp2BothNew.Converters
{
    class OnlineMessageBackgroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            MsgFrom msgFrom = (MsgFrom)value;
            return msgFrom == MsgFrom.會員 ? Color.FromHex("5b8dee") : Color.FromHex("ffffff");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    class OnlineMessageDateTimeColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            MsgFrom msgFrom = (MsgFrom)value;
            return msgFrom == MsgFrom.會員 ? Color.FromHex("acc8f5") : Color.FromHex("909090");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    class OnlineMessageHorizontalOptionsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            MsgFrom msgFrom = (MsgFrom)value;
            return msgFrom == MsgFrom.會員 ? LayoutOptions.End : LayoutOptions.Start;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    class OnlineMessageMarginConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The wide side margin is a quarter of the screen width; for a width of 400 it is 100,
            // giving Thickness(100, 8, 8, 12) for 會員 and Thickness(8, 8, 100, 12) otherwise. The
            // order is left, top, right, bottom.
            var thickness = App.displayScreenWidth / 4d;
            var marginAround = 8;
            var marginBottom = 12;
            MsgFrom msgFrom = (MsgFrom)value;
            var marginTop = 8;
            return msgFrom == MsgFrom.會員 ? new Thickness(thickness , marginTop,marginAround,marginBottom) : new Thickness(marginAround , marginTop, thickness, marginBottom);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    class OnlineMessageTextColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            MsgFrom msgFrom = (MsgFrom)value;
            return msgFrom == MsgFrom.會員 ? Color.FromHex("ffffff") : Color.FromHex("555555");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Only the null check matters here: a null value gives black, and any non-null value gives
    /// gray 797979 whatever its content.
    /// </summary>
    class TalkNotificationReadFontColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        { 
            try
            {
                //根據訊息是否已讀改變字體顏色
                return (value == null) ? Color.Black : Color.FromHex("797979") ;
            }
            catch(Exception ex)
            {
                return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Same null test as the converter above, but null gives dark gray 3c3c3c instead of black.
    /// </summary>
    class TalkNotificationSubReadFontColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                //根據訊息是否已讀改變字體顏色
                return (value == null) ? Color.FromHex("3c3c3c") : Color.FromHex("797979");
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
