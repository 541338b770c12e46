/*
 * String helpers that check a hyphenated hex identifier pattern, expand percent-prefixed date/time
 * macros against a given or current time, and wrap text in a UTF-8 memory stream.
 */
namespace PRIDETIX.SqlRace.Common.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>
    /// This is a domain non-specific extensions library for String.
    /// </summary>
    internal static class StringExtensions
    {
        /// <summary>
        /// This extension allows us to verify that a string matches the pattern associated
        /// with session identifiers (eg "9d3c-d99f")
        /// </summary>
        public static bool IsPgvIdentifier(this string identifier)
        {
            // Matching is case-sensitive, so only uppercase A-F letters are accepted, as in
            // "9D3C-D99F"; a null identifier makes Regex.IsMatch throw.
            return Regex.IsMatch(identifier, @"^\b[0-9A-F]{4}-\b[0-9A-F]{4}\b\b+$");
        }

        public static string ConvertFromCurrentDateTimeMacro(this string value)
        {
            return ConvertFromDateTimeMacro(value, DateTime.Now);
        }
        
        /// <summary>
        /// Works in two passes. The first splits the input into tokens, each either one literal
        /// character or a percent sign joined to its macro letter. The second formats each token.
        /// Known letters are widened into .NET custom specifiers, so "%M" becomes "%MM" and "%H%m"
        /// at 09:05 gives "0905". "%Y" stays as the single-letter standard format Y.
        /// </summary>
        public static string ConvertFromDateTimeMacro(this string value, DateTime dateTime)
        {
            StringBuilder result = new StringBuilder();

            List<string> valueList = new List<string>();

            for (int counter = 0; counter < value.Length; counter++)
            {
                // A percent sign followed by another percent sign, or at the end of the string,
                // becomes a literal token. The second percent sign is then examined on its own, so
                // "%%d" still expands the day.
                if (value[counter] == '%' && counter + 1 < value.Length && value[counter + 1] != '%')
                {
                    // replace the current datetime with valid formatted datetime
                    switch (value[counter + 1])
                    {
                        case 'Y':
                            valueList.Add(new string(new[] { value[counter], 'Y' }));
                            break;
                        case 'y':
                            valueList.Add(new string(new[] { value[counter], 'y', 'y' }));
                            break;
                        case 'M':
                            valueList.Add(new string(new[] { value[counter], 'M', 'M' }));
                            break;
                        case 'd':
                            valueList.Add(new string(new[] { value[counter], 'd', 'd' }));
                            break;
                        case 'H':
                            valueList.Add(new string(new[] { value[counter], 'H', 'H' }));
                            break;
                        case 'm':
                            valueList.Add(new string(new[] { value[counter], 'm', 'm' }));
                            break;
                        case 's':
                            valueList.Add(new string(new[] { value[counter], 's', 's' }));
                            break;
                        case 'f':
                            valueList.Add(new string(new[] { value[counter], 'f', 'f' }));
                            break;
                        case 'z':
                            valueList.Add(new string(new[] { value[counter], 'z', 'z' }));
                            break;
                        default:
                            valueList.Add(new string(new[] { value[counter], value[counter + 1] }));
                            break;
                    }
                    // Skips the macro letter, which is already part of the token.
                    ++counter;
                }
                else
                {
                    valueList.Add(new string(new[] { value[counter] }));
                }
            }

            foreach (string s in valueList)
            {
                // A lone "%" is literal; a longer token uses everything after the percent sign as
                // the format string.
                if (s.StartsWith("%") && s.Length > 1)
                {
                    try
                    {
                        result.Append(dateTime.ToString(s.Substring(1)));
                    }
                    catch (Exception)
                    {
                        // An invalid format such as "%q" leaves the token text unchanged.
                        result.Append(s);
                    }
                }
                else
                {
                    result.Append(s);
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// The caller owns the returned stream; UTF8.GetBytes writes no byte order mark.
        /// </summary>
        public static Stream ToStream(this string content)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(content));
        }
    }
}
