/*
 * Day-first, dot-separated custom date and time format strings with a 24-hour clock; HH runs from
 * 00 to 23, and yy keeps only two digits of the year.
 */
namespace Nordaria.Core.Common {
    public class DateFormat {
        public static string DayMonth => "dd.MM";
        public static string DateShort => "dd.MM.yy";
        public static string DateLong => "dd.MM.yyyy";
        public static string TimeShort => "HH:mm";
        public static string TimeLong => "HH:mm:ss";
        public static string DateShortTimeShort => "dd.MM HH:mm";
        public static string DateLongTimeShort => "dd.MM.yyyy HH:mm";
        public static string DateLongTimeLong => "dd.MM.yyyy HH:mm:ss";
    }
}
