/*
 * Converts between DateTime and the Sage 300 text forms, with dates as YYYYMMDD and times as two
 * digits each of hour, minute, second and hundredths, and builds culture-based display patterns.
 * The parsers treat "0" as no value and return DateTime.MinValue, while malformed text throws, and
 * the time parser takes its date from today. Also rounds times to the quarter hour and counts
 * weekdays in a range.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Globalization;
using System.Threading;

namespace Veltato.Sage300.Core
{
    /// <summary>
    /// Converts and formats dates and times in the Sage 300 formats.
    /// </summary>
    public class Sage300DateFormatter
    {
        /// <summary>
        /// Values start at 1, so default(DateFormat), which is 0, is not a member and falls to the
        /// default branch of FormatDate.
        /// </summary>
        public enum DateFormat
        {
            YYYYMMDD = 1,
            DDMMYYYY,
            MMDDYYYY
        }

        public static string FormatDate(DateTime value)
        {
            return FormatDate(value, string.Empty);
        }

        public static string FormatDate(DateTime value, string strSeparator)
        {
            return FormatDate(value, DateFormat.YYYYMMDD, strSeparator);
        }

        public static string FormatDate(DateTime value, DateFormat Format)
        {
            // A null separator joins like an empty one in string concatenation, so year, month and
            // day run together.
            return FormatDate(value, Format, null);
        }

        public static string FormatDate(DateTime value, DateFormat Format, string strSeparator)
        {
            // "0#" pads to two digits, so day 5 becomes "05"; the year is not padded, so year 999
            // yields three characters.
            string strDay = value.Day.ToString("0#");
            string strMonth = value.Month.ToString("0#");
            string strYear = value.Year.ToString();

            string strReturn = string.Empty;

            switch (Format)
            {
                case DateFormat.YYYYMMDD:
                    strReturn = strYear + strSeparator + strMonth + strSeparator + strDay;
                    break;
                case DateFormat.MMDDYYYY:
                    strReturn = strMonth + strSeparator + strDay + strSeparator + strYear;
                    break;
                case DateFormat.DDMMYYYY:
                    strReturn = strDay + strSeparator + strMonth + strSeparator + strYear;
                    break;
                default:
                    // An unknown format asserts in debug builds and returns an empty string.
                    Debug.Assert(false, "Unsupported DateFormat");
                    break;

            }

            return strReturn;
        }

        public static string FormatAccpacDateToString(string strAccpacdate)
        {
            DateTime dtAccpacdate = AccpacDateToDateTime(strAccpacdate);
            // "0" and empty input become DateTime.MinValue, so they print as that value's short
            // date rather than as blank.
            return dtAccpacdate.ToShortDateString();
        }
        public static string FormatAccpacDateToString(string strAccpacdate, string strSeperator)
        {
            // "0" is passed back unchanged here, unlike the one-argument overload.
            if (strAccpacdate.Equals("0"))
                return "0";

            DateTime _DateTime;
            string _DatePattern;
            string _FinalDatePattern;

            // Slashes are kept, and single-letter day and month codes are doubled into two-digit
            // ones.
            _DatePattern = GetDatePattern(true);

            _DateTime = AccpacDateToDateTime(strAccpacdate);
            _FinalDatePattern = _DateTime.ToString(_DatePattern);


            return _FinalDatePattern;
        }

        /// <summary>
        /// Splits the culture's short date pattern into runs of equal characters, then rebuilds it,
        /// dropping runs that are exactly one slash when bSlash is false and writing any
        /// single-letter run twice. Example: "M/d/yyyy" gives runs M, /, d, /, yyyy, which rebuild
        /// as "MM/dd/yyyy", or as "MMddyyyy" without slashes.
        /// </summary>
        public static string GetDatePattern(bool bSlash)
        {
            string strDatePattern;
            CultureInfo _Culture;

            _Culture = Thread.CurrentThread.CurrentCulture;

            strDatePattern = _Culture.DateTimeFormat.ShortDatePattern;

            string[] sDateElements = new string[1];
            sDateElements[0] = strDatePattern[0].ToString();


            for (int i = 1; i <= strDatePattern.Length - 1; i++)
            {
                // A character different from the current run's first character starts a new run;
                // otherwise it extends the current one.
                if (strDatePattern[i] != sDateElements[sDateElements.Length - 1][0])
                {
                    Array.Resize(ref sDateElements, sDateElements.Length + 1);

                    sDateElements[sDateElements.Length - 1] = strDatePattern[i].ToString();
                    continue;
                }

                sDateElements[sDateElements.Length - 1] += strDatePattern[i].ToString();
            }

            strDatePattern = string.Empty;

            for (int i = 0; i <= sDateElements.Length - 1; i++)
            {
                // Only a lone "/" run is dropped; other separators such as "-" or "." are kept
                // either way.
                if (!(sDateElements[i] == @"/" && bSlash == false))
                    strDatePattern += sDateElements[i];

                if (sDateElements[i].Length == 1 && char.IsLetter(sDateElements[i][0]))
                    strDatePattern += sDateElements[i];
            }


            return strDatePattern;
        }

        /// <summary>
        /// Converts an Accpac Date Field(YYYYMMDD) to a DateTime
        /// </summary>
        /// <param name="strAccpacDate">Accpac Date Field</param>
        /// <returns>Date</returns>
        public static System.DateTime AccpacDateToDateTime(string strAccpacDate)
        {
            // These three inputs mean no date; other zero forms such as "000" pad to year 0 and
            // throw below.
            if ((strAccpacDate.Equals("0") || strAccpacDate.Equals("00000000")) || strAccpacDate.Equals(string.Empty))
                return System.DateTime.MinValue;

            System.DateTime retDate = System.DateTime.Now;
            string strDate;

            int iYear = System.DateTime.Now.Year;
            int iMonth = System.DateTime.Now.Month;
            int iDay = System.DateTime.Now.Day;

            // Shorter input gains leading zeros, so "9991231" becomes "09991231" and parses as
            // year 999, month 12, day 31.
            strDate = strAccpacDate.PadLeft(8, '0');

            try
            {
                iYear = System.Convert.ToInt32(strDate.Substring(0, 4));
                iMonth = System.Convert.ToInt32(strDate.Substring(4, 2));
                iDay = System.Convert.ToInt32(strDate.Substring(6, 2));

                retDate = new System.DateTime(iYear, iMonth, iDay);
            }
            catch
            {
                // Non-numeric parts and out-of-range values both end here, reported with the
                // padded string.
                throw new Exception("Bad date format: " + strDate);
            }

            return retDate;
        }

        /// <summary>
        /// Converts an Accpac Time Field (HHMMSSI) to a DateTime
        /// </summary>
        /// <param name="strAccpacTime">Time Field</param>
        /// <returns>Time</returns>
        public static System.DateTime AccpacTimeToDateTime(string strAccpacTime)
        {
            // Only "0" means no time; an empty string pads to all zeros and gives midnight today.
            if (strAccpacTime.Equals("0"))
                return System.DateTime.MinValue;

            System.DateTime retDate = System.DateTime.Now;
            // Year, month and day come from the clock, so the result carries today's date.
            int iYear = System.DateTime.Now.Year;
            int iMonth = System.DateTime.Now.Month;
            int iDay = System.DateTime.Now.Day;
            int iHour = System.DateTime.Now.Hour;
            int iMinute = System.DateTime.Now.Minute;
            int iSecond = System.DateTime.Now.Second;
            int iMillisecond = System.DateTime.Now.Millisecond;

            // Padded to nine characters and read from position 1, so the leading character is
            // skipped: "13054599" becomes "013054599", giving hour 13, minute 5, second 45 and 99
            // in the millisecond field.
            string strDateTime = strAccpacTime.PadLeft(9, '0');

            try
            {
                iHour = System.Convert.ToInt32(strDateTime.Substring(1, 2));
                iMinute = System.Convert.ToInt32(strDateTime.Substring(3, 2));
                iSecond = System.Convert.ToInt32(strDateTime.Substring(5, 2));
                iMillisecond = System.Convert.ToInt32(strDateTime.Substring(7, 2));
                retDate = new System.DateTime(iYear, iMonth, iDay, iHour, iMinute, iSecond, iMillisecond);
            }
            catch
            {
                throw new Exception("Bad date format: " + strAccpacTime);
            }

            return retDate;
        }

        /// <summary>
        /// Converts a Date Field returned from the datasource (DD/MM/YYYY) to a DateTime
        /// </summary>
        /// <param name="strAccpacDate">Datasource Date Field(DD/MM/YYYY)</param>
        /// <returns>Date</returns>
        public static System.DateTime AccpacDataSourceDateToDateTime(string strAccpacDate)
        {
            System.DateTime retDate;

            // Splits on slashes and spaces, so a trailing time after a space is ignored and pieces
            // 0, 1 and 2 are read as day, month and year.
            string[] sDateArray = strAccpacDate.Split("/ ".ToCharArray());
            int iYear;
            int iMonth;
            int iDay;

            // A single piece is read as YYYYMMDD only when it has exactly eight characters; any
            // other length gives DateTime.MinValue.
            if (sDateArray.Length == 1)
            {
                if (sDateArray[0].Length == 8)
                {
                    iYear = System.Convert.ToInt32(sDateArray[0].Substring(0, 4));
                    iMonth = System.Convert.ToInt32(sDateArray[0].Substring(4, 2));
                    iDay = System.Convert.ToInt32(sDateArray[0].Substring(6, 2));
                }
                else
                {
                    return System.DateTime.MinValue;
                }
            }
            else
            {
                // Input with only two pieces throws at index 2, and conversion and range errors
                // here are not wrapped.
                iDay = System.Convert.ToInt32(sDateArray[0]);
                iMonth = System.Convert.ToInt32(sDateArray[1]);
                iYear = System.Convert.ToInt32(sDateArray[2]);
            }

            retDate = new System.DateTime(iYear, iMonth, iDay);

            return retDate;
        }

        public static System.DateTime AccpacDateTimeToDateTime(string strAccpacDate, string strAccpacTime)
        {

            System.DateTime dtDate = AccpacDateToDateTime(strAccpacDate);
            System.DateTime dtTime = AccpacTimeToDateTime(strAccpacTime);

            // Only hours, minutes and seconds are added, so the time's fractional part is dropped;
            // a "0" date gives MinValue plus the time.
            dtDate = dtDate.AddHours(dtTime.Hour);
            dtDate = dtDate.AddMinutes(dtTime.Minute);
            dtDate = dtDate.AddSeconds(dtTime.Second);


            return dtDate;
        }

        public static string DateTimeToAccpacDate(DateTime dt)
        {
            return dt.ToString("yyyyMMdd");
        }

        public static string DateTimeToAccpacTime(DateTime dt)
        {
            // The millisecond value is padded to three digits and cut to its first two, so 7 ms
            // gives "00" and 456 ms gives "45"; the result is eight digits.
            return dt.Hour.ToString("0#") +
                    dt.Minute.ToString("0#") +
                    dt.Second.ToString("0#") +
                    (dt.Millisecond.ToString("00#")).Substring(0, 2);
        }

        /// <summary>
        /// Rounds to the nearest quarter hour on a 12-hour clock, rounding up from 8 minutes past a
        /// quarter. Example: 10:53 has 53 % 15 = 8, so minutes become 60, which rolls to 0 and
        /// makes the hour 11, and the result is 11:00 am.
        /// </summary>
        public static DateTime RoundTime(DateTime dt)
        {
            int hour = dt.Hour;
            if (hour == 0)
            {
                // Midnight is written as 12 so the am/pm string parses.
                hour = 12;
            }
            else if (hour > 12)
            {
                hour -= 12;
            }
            int minute = dt.Minute;
            if (minute % 15 >= 8)
            {
                minute = (minute / 15 + 1) * 15;
                if (minute == 60)
                {
                    minute = 0;
                    // Advances the 12-hour value with wrap: 11 becomes 12 and 12 becomes 1.
                    hour = hour % 12 + 1;
                    // Moving dt forward lets the am/pm test see the carried hour, so 11:53 becomes
                    // 12:00 pm.
                    dt = dt.AddHours(1);
                }
            }
            else
            {
                minute = minute / 15 * 15;
            }
            //get am/pm
            double time = dt.TimeOfDay.TotalHours;
            string ampm;
            if (time < 12)
            {
                ampm = "am";
            }
            else
            {
                ampm = "pm"; ;
            }

            // The string holds only a time, so Convert.ToDateTime fills in today's date; minutes
            // below 10 appear as one digit, such as "3:0 pm".
            DateTime dtNew = Convert.ToDateTime(hour.ToString() + ":" + minute.ToString() + " " + ampm);

            return dtNew;
        }

        public static DateTime StringToDateTime(string strValue)
        {
            DateTime _DateTime;

            // Parsed with the current culture; text it rejects yields DateTime.MinValue.
            bool _Result = DateTime.TryParse(strValue, out _DateTime);

            if (_Result)
            {
                return _DateTime;
            }

            return System.DateTime.MinValue;
        }

        public static string StringToAccpacDateTime(string strValue)
        {
            // Unparseable input becomes MinValue and so "00010101".
            DateTime dtValue = StringToDateTime(strValue);
            return DateTimeToAccpacDate(dtValue);
        }

        public static int WorkDays(int Year, int Month)
        {

            DateTime FirstDayOfMonth = new DateTime(Year, Month, 1);
            // Adds one fewer than the month's day count, so a 30-day month ends on day 30.
            DateTime LastDayOfMonth = FirstDayOfMonth.AddDays(DateTime.DaysInMonth(Year, Month) - 1);
            return WorkDays(FirstDayOfMonth, LastDayOfMonth);
        }

        public static int WorkDays(DateTime dtStart, DateTime dtEnd)
        {
            int iCalcualtedDays = 0;
            DateTime CurrentDay = dtStart;
            // Both ends are inclusive, and the do-while tests the start day before comparing, so a
            // start after the end still counts 1 when the start is a weekday and 0 on a weekend.
            do
            {
                if (CurrentDay.DayOfWeek != DayOfWeek.Saturday && CurrentDay.DayOfWeek != DayOfWeek.Sunday)
                    iCalcualtedDays++;
                CurrentDay = CurrentDay.AddDays(1);

            }
            while (CurrentDay <= dtEnd);

            return iCalcualtedDays;
        }
    }
}
