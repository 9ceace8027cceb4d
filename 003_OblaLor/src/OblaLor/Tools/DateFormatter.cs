/*
 * Converts between DateTime and the numeric date and time strings used by Accpac, formats dates in
 * fixed or culture-based patterns, rounds times to quarter hours and counts weekdays. Accpac dates
 * are read as yyyyMMdd and times as HHmmss followed by more digits, with "0" meaning no value and
 * giving DateTime.MinValue. DateTimeToAccpacDate and DateTimeToAccpacTime produce the forms that
 * AccpacDateToDateTime and AccpacTimeToDateTime read back. All methods are static and keep no
 * state.
 */
using System;
using System.Threading;
using System.Globalization;

namespace OblaLor.Tools
{
    public class DateFormatter
    {
        /// <summary>
        /// The numbers only label the cases of the switch in FormatDate.
        /// </summary>
        public enum DateFormat { YYYYMMDD = 1, DDMMYYYY = 2, MMDDYYYY = 3 };

        #region Methods

        /// <summary>
        /// Return a Formatted Date YYYYMMDD
        /// </summary>
        public static string FormatDate(DateTime value)
        {
            return FormatDate(value, string.Empty);
        }
        public static string FormatDate(DateTime value, string strSeparator)
        {
            // With no format given, the order is year, month, day.
            return FormatDate(value, DateFormat.YYYYMMDD, strSeparator);
        }
        public static string FormatDate(DateTime value, DateFormat Format)
        {
            // A null separator concatenates as nothing, the same as an empty one.
            return FormatDate(value, Format, null);
        }
        public static string FormatDate(DateTime value, DateFormat Format, string strSeparator)
        {
            // Day and month are padded to two digits, so 7 becomes "07"; the year is not padded,
            // so year 999 gives "999".
            string strDate01 = value.Day.ToString("0#");
            string strDate02 = value.Month.ToString("0#");
            string strDate03 = value.Year.ToString();

            string result = string.Empty; 
            switch (Format)
            {
                case DateFormat.YYYYMMDD:
                    // Example: year 2001, month 3, day 7 with separator "-" gives "2001-03-07".
                    result = strDate03 + strSeparator + strDate02 + strSeparator + strDate01;
                    break;
                case DateFormat.MMDDYYYY:
                    result = strDate02 + strSeparator + strDate01 + strSeparator + strDate03;
                    break;
                case DateFormat.DDMMYYYY:
                    result = strDate01 + strSeparator + strDate02 + strSeparator + strDate03;
                    break;
                default:
                    // An undefined enum value returns an empty string.
                    System.Diagnostics.Debug.Assert(false, "Unsupported DateFormat");
                    break;
            }

            return result;
        }

        /// <summary>
        /// Converts the Current culture dependent string to ToShortdDateString format.
        /// </summary>
        public static string FormatAccpacDateToString(string strAccpacdate)
        {
            // "0" and an empty string map to DateTime.MinValue, so they come back as its short
            // date instead of failing.
            return AccpacDateToDateTime(strAccpacdate).ToShortDateString();
        }

        public static string FormatAccpacDateToString(string strAccpacdate, string strSeperator)
        {
            // Here "0" is passed through unchanged instead of being turned into MinValue.
            if (strAccpacdate.Equals("0"))
            {
                return "0";
            }
            DateTime value;
            string strDateTimeFormat;
            string strFormattedDate;
            // The pattern keeps slashes and doubles every single-letter part, so months and days
            // print with two digits.
            strDateTimeFormat = GetDatePattern(true);
            value = AccpacDateToDateTime(strAccpacdate);
            strFormattedDate = value.ToString(strDateTimeFormat);
            return strFormattedDate;
        }

        /// <summary>
        /// Retrieves the Current culture date format.
        /// </summary>
        public static string GetDatePattern(bool bSlash)
        {
            string strPattern;
            CultureInfo objCI = Thread.CurrentThread.CurrentCulture;
            strPattern = objCI.DateTimeFormat.ShortDatePattern;
            string[] arrPattern = new string[1];
            // The first pass splits the culture's short pattern into runs of the same character;
            // for example "M/d/yyyy" becomes M, /, d, /, yyyy.
            arrPattern[0] = strPattern[0].ToString();
            for (int i = 1; i < strPattern.Length; i++)
            {
                if (strPattern[i].Equals(arrPattern[arrPattern.Length - 1][0]))
                {
                    arrPattern[arrPattern.Length - 1] += strPattern[i].ToString();
                }
                else
                {
                    Array.Resize(ref arrPattern, arrPattern.Length + 1);
                    arrPattern[arrPattern.Length - 1] = strPattern[i].ToString();
                }
            }
            strPattern = string.Empty;
            for (int i = 0; i < arrPattern.Length; i++)
            {
                // With bSlash false, only runs equal to "/" are dropped and other separators stay.
                // So "M/d/yyyy" gives "MM/dd/yyyy" with bSlash true and "MMddyyyy" with it false.
                if (!arrPattern[i].Equals("/") || bSlash)
                {
                    strPattern += arrPattern[i];
                }
                // Single letters are doubled; separators such as "/", "." or "-" are not.
                if (arrPattern[i].Length == 1 && char.IsLetter(arrPattern[i][0]))
                {
                    strPattern += arrPattern[i];
                }
            }
            return strPattern;
        }

        /// <summary>
        /// Convert Accpac date to C# Datetime 
        /// </summary>
        public static DateTime AccpacDateToDateTime(string strAccpacDate)
        {
            // "0" or an empty string means no date.
            if (strAccpacDate.Equals("0") || strAccpacDate.Equals(string.Empty))
            {
                return DateTime.MinValue;
            }

            DateTime dt = DateTime.Now;
            string strDate; //Formatted
            int iYear = DateTime.Now.Year;
            int iMonth = DateTime.Now.Month;
            int iDay = DateTime.Now.Day;

            // Left padding treats a short value as having leading zeros, so "9991231" becomes
            // "09991231", year 999. Digits after the eighth are ignored.
            strDate = strAccpacDate.PadLeft(8, '0');

            try
            {
                iYear = System.Convert.ToInt32(strDate.Substring(0, 4));
                iMonth = System.Convert.ToInt32(strDate.Substring(4, 2));
                iDay = System.Convert.ToInt32(strDate.Substring(6, 2));
                dt = new DateTime(iYear, iMonth, iDay);
            }
            catch
            {
                // Any parse or range failure, such as month 13, becomes this exception carrying
                // the padded text.
                throw new Exception("Bad date format: " + strDate);
            }

            return dt;
        }

        public static DateTime AccpacTimeToDateTime(string strAccpacTime)
        {
            // Only "0" is special here; an empty string pads to all zeros and gives midnight.
            if (strAccpacTime.Equals("0")) return DateTime.MinValue;

            DateTime dt = DateTime.Now;

            int iYear = DateTime.Now.Year;
            int iMonth = DateTime.Now.Month;
            int iDay = DateTime.Now.Day;

            int iHour = DateTime.Now.Hour;
            int iMin = DateTime.Now.Minute;
            int iSec = DateTime.Now.Second;

            // Padding to nine digits puts HHmmss at the front; for example "93015000" becomes
            // "093015000", read as 09:30:15, and the last three digits are ignored.
            string strTime = strAccpacTime.PadLeft(9, '0');

            try
            {
                iHour = System.Convert.ToInt32(strTime.Substring(0, 2));
                iMin = System.Convert.ToInt32(strTime.Substring(2, 2));
                iSec = System.Convert.ToInt32(strTime.Substring(4, 2));

                // The date part is today's, taken from DateTime.Now above.
                dt = new DateTime(iYear, iMonth, iDay, iHour, iMin, iSec);
            }
            catch 
            {
                throw new Exception("Bad date format: " + strAccpacTime);
            }

            return dt;
        }

        public static DateTime AccpacDataSourceDateToDateTime(string strAccpacDate)
        {
            DateTime dt;
            // Splits on slash and space. One part is read as yyyyMMdd; more parts are read as day,
            // month, year and anything after the third is ignored, so "07/03/2001 10:00" gives day
            // 7, month 3.
            string[] definition = strAccpacDate.Split("/ ".ToCharArray());
            int year, month, day;
            if (definition.Length == 1)
            {
                // A single part of any other length, including empty input, gives MinValue.
                if (definition[0].Length == 8)
                {
                    year = System.Convert.ToInt32(definition[0].Substring(0, 4));
                    month = System.Convert.ToInt32(definition[0].Substring(4, 2));
                    day = System.Convert.ToInt32(definition[0].Substring(6, 2));
                }
                else
                {
                    return DateTime.MinValue;
                }
            }
            else
            {
                // Non-numeric parts make Convert.ToInt32 throw FormatException, which is not
                // caught here.
                day = System.Convert.ToInt32(definition[0]);
                month = System.Convert.ToInt32(definition[1]);
                year = System.Convert.ToInt32(definition[2]);
            }
            dt = new DateTime(year, month, day);
            return dt;
        }

        public static DateTime AccpacDateTimeToDateTime(string strAccpacDate, string strAccpacTime)
        {
            DateTime dt, dtTemp;

            // Only the hour, minute and second of the time are added to the date; a "0" date
            // yields MinValue plus that time.
            dt = AccpacDateToDateTime(strAccpacDate);
            dtTemp = AccpacTimeToDateTime(strAccpacTime);

            dt = dt.AddHours(dtTemp.Hour);
            dt = dt.AddMinutes(dtTemp.Minute);
            dt = dt.AddSeconds(dtTemp.Second);

            return dt;
        }

        public static string DateTimeToAccpacDate(DateTime dt)
        {
            return dt.ToString("yyyyMMdd");
        }

        public static string DateTimeToAccpacTime(DateTime dt)
        {
            // Gives nine digits, HHmmss plus three-digit milliseconds; for example 9:05:03.042
            // becomes "090503042", which AccpacTimeToDateTime reads back to the second.
            return dt.Hour.ToString("0#") + dt.Minute.ToString("0#") + dt.Second.ToString("0#") + dt.Millisecond.ToString("00#");
        }
        /// <summary>
        /// Converts to a 12-hour clock and rounds minutes to the nearest quarter hour, for example
        /// 52 gives 45 and 53 gives the next hour.
        /// The date part comes from Convert.ToDateTime, which means today.
        /// </summary>
        public static DateTime RoundTime(DateTime dt)
        {
            int iHour = dt.Hour;
            if (iHour == 0)
            {
                iHour = 12;
            }
            else if (iHour > 12)
            {
                iHour -= 12;
            }

            int iMinute = dt.Minute;
            // A remainder of 8 or more rounds up, so 22 gives 15 and 23 gives 30.
            if ((iMinute % 15) >= 8)
            {
                iMinute = ((iMinute / 15) + 1) * 15;
                // A minute that rounds to 60 becomes 0 of the next hour.
                if (iMinute == 60)
                {
                    iMinute = 0;
                    // The 12-hour value wraps, so 12 becomes 1 and 11 becomes 12. dt also moves
                    // forward so that the am or pm choice below matches the rounded time.
                    iHour = iHour % 12 + 1;
                    dt = dt.AddHours(1);
                }
            }
            else
            {
                iMinute = (iMinute / 15) * 15;
            }

            // Trace: 11:53 rounds to hour 12, minute 0 and dt becomes 12:53, so "pm" and noon.
            // 23:53 gives hour 12 with dt at 00:53 the next day, so "am" and midnight at the start
            // of today.
            double dblHour = dt.TimeOfDay.TotalHours;

            string strTimeOfDay;
            if (dblHour < 12)
            {
                strTimeOfDay = "am";
            }
            else
            {
                strTimeOfDay = "pm";
            }

            // The text, for example "9:0 am", is parsed with the current culture.
            DateTime dtDate = Convert.ToDateTime(iHour.ToString() + ":" + iMinute.ToString() + " " + strTimeOfDay);

            return dtDate;
        }
        public static DateTime StringToDateTime(string strValue)
        {
            DateTime dtOut;

            // Parses with the current culture; text that cannot be parsed gives DateTime.MinValue.
            bool success = DateTime.TryParse (strValue, out dtOut);

            if (success)
            {
                return dtOut;
            }
            else
            {
                return DateTime.MinValue;
            }
        }
        public static string StringToAccpacDateTime(string strValue)
        {
            DateTime dt = StringToDateTime(strValue);
            // Text that cannot be parsed therefore becomes "00010101".
            return DateTimeToAccpacDate(dt);
        }

        /// <summary>
        /// dtEnd is the last day of the month, and the range below is inclusive.
        /// </summary>
        public static int WorkDays(int Year, int Month)
        {
            DateTime dtStart = new DateTime(Year, Month, 1);
            DateTime dtEnd = dtStart.AddDays(DateTime.DaysInMonth(Year, Month) - 1);
            return WorkDays(dtStart, dtEnd);
        }

        /// <summary>
        /// Both ends are counted, and only Saturdays and Sundays are skipped, with no holidays. The
        /// first day is always checked, so an end before the start still returns 1 when the start
        /// is a weekday.
        /// </summary>
        public static int WorkDays(DateTime dtStart, DateTime dtEnd)
        {
            int diff = 0;
            DateTime currDate = dtStart;
            do
            {
                if (currDate.DayOfWeek != DayOfWeek.Saturday && currDate.DayOfWeek != DayOfWeek.Sunday)
                    diff++;
                currDate = currDate.AddDays(1);
            }
            while (currDate <= dtEnd);

            return diff;
        }

        #endregion
    }
}
