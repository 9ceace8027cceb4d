namespace LorraTo.Helpers
{
    using System.Text;

    /// <summary>
    /// Helpers for Strings.
    /// </summary>
    public static class StringHelpers
    {
        /// <summary>
        /// Replaces a part of a string with a character.
        /// </summary>
        /// <param name="value">The string value.</param>
        /// <param name="startingStr">Everything after this string will be replaced.</param>
        /// <param name="endingStr">Everything before this string will be replaced.</param>
        /// <param name="replaceWith">The character to replace.</param>
        /// <returns>The obfuscated string.</returns>
        public static string ReplaceBetween(this string value, string startingStr, string endingStr, char replaceWith = '*')
        {
            // Uses the first start marker and the last end marker. Example: "pwd=secret;" with
            // "pwd=" and ";" gives "pwd=******;". The length never changes. With a marker missing,
            // or nothing between the markers, the value is returned as is.
            int startIndex = value.IndexOf(startingStr);
            int endIndex = value.LastIndexOf(endingStr);
            int startingIndex = startIndex + startingStr.Length;
            if (startIndex != -1 && endIndex != -1 && startingIndex < endIndex)
            {
                StringBuilder sb = new StringBuilder(value);
                for (int ii = 0; ii < endIndex - startingIndex; ii++)
                {
                    sb[ii + startingIndex] = replaceWith;
                }

                return sb.ToString();
            }

            return value;
        }
    }
}
