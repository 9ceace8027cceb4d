/*
 * Describes one column shown by the searcher: a data name, an optional caption and an optional CLR
 * type that controls formatting. GetFormattedValue turns a raw value into display text. Enum
 * values become member names with underscores shown as spaces, and bool values become Yes/No.
 * Eight-digit YYYYMMDD values in a DateTime column go through AccpacDateToDateTime to a short
 * date. FormatAccpacDateToString and GetDatePattern build culture-based patterns from the current
 * thread's short date pattern.
 */
using System;
using System.Threading;
using System.Globalization;

namespace Veltato.UI.Searcher
{
    /// <summary>
    /// This class stores information about a column within a SearcherTextBox control.
    /// This is used as a helper to properly format the value based on the column type.
    /// </summary>
    public class SearcherField
    {
        public string ColumnName { get; set; }
        public string ColumnText { get; set; }
        public Type ColumnType { get; set; }

        /// <summary>
        /// The caption wins when it has text; a null or empty ColumnText falls back to ColumnName,
        /// so ("Code", "") displays as Code.
        /// </summary>
        public override string ToString()
        {
            if (this.ColumnText == null || this.ColumnText.Equals(string.Empty))
            {
                return this.ColumnName;
            }
            else
            {
                return this.ColumnText;
            }
        }

        /// <summary>
        /// Name and caption are empty and ColumnType is null, so GetFormattedValue only trims
        /// values.
        /// </summary>
        public SearcherField() : this(string.Empty, string.Empty) { }

        public SearcherField(string strColumnName, string strColumnText) : this(strColumnName, strColumnText, null) { }


        public SearcherField(string strColumnName, string strColumnText, Type type)
        {
            this.ColumnName = strColumnName;
            this.ColumnText = strColumnText;
            this.ColumnType = type;
        }

        /// <summary>
        /// Null gives an empty string. Conversion happens only when ColumnType is set and differs
        /// from the value's runtime type. The one exception is a bool value in a bool column, which
        /// also becomes Yes/No. Every result has trailing whitespace removed, so "ABC   " comes
        /// back as "ABC".
        /// </summary>
        public string GetFormattedValue(object oValue)
        {
            object returnValue = oValue;
            //need to parse the data based on the dataType
            if (returnValue == null)
            {
                returnValue = string.Empty;
            }
            else
            {
                //special case for booleans
                if (this.ColumnType != null)
                {
                    if (oValue.GetType() != this.ColumnType)
                    {
                        if (this.ColumnType.IsEnum)
                        {
                            // Enum.Parse accepts a member name or a numeric string; text that is
                            // neither throws. For example, the int 2 in a column whose enum member
                            // 2 is On_Hold gives "On Hold".
                            returnValue = Enum.Parse(this.ColumnType, returnValue.ToString()).ToString();
                            returnValue = returnValue.ToString().Replace('_', ' ');
                        }
                        else if (this.ColumnType == typeof(bool))
                        {
                            // Numbers convert as nonzero true, so 1 shows Yes and 0 shows No. A
                            // string must read True or False, or Convert.ToBoolean throws.
                            if (Convert.ToBoolean(returnValue))
                            {
                                returnValue = "Yes";
                            }
                            else
                            {
                                returnValue = "No";
                            }
                        }
                        else if (this.ColumnType == typeof(DateTime))
                        {
                            //it is a date and stored in integer format, convert to datetime
                            returnValue = this.AccpacDateToDateTime(returnValue.ToString().Trim()).ToShortDateString();
                        }
                    }
                    else if (oValue.GetType() == typeof(bool) && this.ColumnType == typeof(bool))
                    {
                        // Values already of a non-bool column type skip every branch and are only
                        // trimmed.
                        if (Convert.ToBoolean(returnValue))
                        {
                            returnValue = "Yes";
                        }
                        else
                        {
                            returnValue = "No";
                        }
                    }
                }
            }

            return returnValue.ToString().TrimEnd();
        }

        /// <summary>
        /// Formats a string to represent how Pervasive stores dates (YYYYMMDD) including a field seperator.
        /// </summary>
        /// <param name="strAccpacdate"></param>
        /// <param name="strSeperator"></param>
        /// <returns></returns>
        private string FormatAccpacDateToString(string strAccpacdate, string strSeperator)
        {
            // "0" passes through unchanged rather than becoming the minimum date. Other text is
            // parsed as YYYYMMDD and written with the slash-keeping pattern.
            if (strAccpacdate.Equals("0"))
            {
                return "0";
            }

            DateTime dateFromAccpac;
            string strReturn;
            string strDatePattern = this.GetDatePattern(true);

            dateFromAccpac = AccpacDateToDateTime(strAccpacdate);

            strReturn = dateFromAccpac.ToString(strDatePattern);

            return strReturn;

        }

        /// <summary>
        /// Splits the culture's short date pattern into runs of one repeated character, so
        /// "M/d/yyyy" gives M, /, d, /, yyyy. A "/" run is dropped when bSlash is false. A
        /// one-letter run is appended twice, widening M and d to MM and dd. With bSlash true the
        /// result is "MM/dd/yyyy"; with false it is "MMddyyyy". Separators other than "/" are
        /// always kept.
        /// </summary>
        private string GetDatePattern(bool bSlash)
        {
            string returnPattern;
            CultureInfo ci = Thread.CurrentThread.CurrentCulture;
            returnPattern = ci.DateTimeFormat.ShortDatePattern;

            string[] dateTokens = new string[1];
            dateTokens[0] = returnPattern[0].ToString();

            //remove the date slashes
            for (int i = 1; i < returnPattern.Length; i++)
            {
                if (returnPattern[i].Equals(dateTokens[dateTokens.Length - 1][0]))
                {
                    dateTokens[dateTokens.Length - 1] += returnPattern[i].ToString();
                }
                else
                {
                    Array.Resize(ref dateTokens, dateTokens.Length + 1);
                    dateTokens[dateTokens.Length - 1] = returnPattern[i].ToString();
                }
            }

            returnPattern = string.Empty;

            for (int i = 0; i < dateTokens.Length; i++)
            {
                if (!dateTokens[i].Equals("/") || bSlash)
                {
                    returnPattern += dateTokens[i];
                }
                if (dateTokens[i].Length == 1 && char.IsLetter(dateTokens[i][0]))
                {
                    returnPattern += dateTokens[i];
                }
            }

            return returnPattern;
        }

        /// <summary>
        /// "0", "00000000" and empty mean no date and return DateTime.MinValue. Other text is
        /// left-padded with zeros to eight characters and read as YYYYMMDD. For example, "1010101"
        /// pads to "01010101", giving year 101, month 1, day 1. Characters past the eighth are
        /// ignored. Non-digits or an impossible month or day are rethrown as an Exception that
        /// names the padded text.
        /// </summary>
        private DateTime AccpacDateToDateTime(string strAccpacDate)
        {
            if (strAccpacDate.Equals("0") || strAccpacDate.Equals("00000000") || strAccpacDate.Equals(string.Empty))
            {
                return DateTime.MinValue;
            }

            // These starting values are either replaced by the parsed parts or discarded when the
            // parse throws.
            DateTime returnDate = DateTime.Now;
            string normalizedDate = string.Empty;

            int yyyy = DateTime.Now.Year;
            int mm = DateTime.Now.Month;
            int dd = DateTime.Now.Day;

            normalizedDate = strAccpacDate.PadLeft(8, '0');

            try
            {
                yyyy = Convert.ToInt32(normalizedDate.Substring(0, 4));
                mm = Convert.ToInt32(normalizedDate.Substring(4, 2));
                dd = Convert.ToInt32(normalizedDate.Substring(6, 2));

                returnDate = new DateTime(yyyy, mm, dd);
            }
            catch
            {
                throw new Exception("Bad date format: " + normalizedDate);
            }

            return returnDate;
        }
    }
}
