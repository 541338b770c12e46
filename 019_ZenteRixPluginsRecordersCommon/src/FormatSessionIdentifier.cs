/*
 * Helpers for session identifier format strings: one lists the names written between pairs of '$'
 * signs, and the other replaces percent date and time tokens with the current local time.
 */
using System;
using System.Collections.Generic;

namespace ZenteRix.Plugins.Recorders.Common
{
    public static class FormatSessionIdentifier
    {
        /// <summary>
        /// Pairs each '$' with the next '$', so "Run_$Driver$_$Car$" gives Driver and Car, "$$"
        /// gives an empty name, and a '$' with no closing partner is ignored. The outer loop's
        /// increment steps past the closing '$', so that sign never opens a new name.
        /// </summary>
        public static IList<string> ExtractParameterListFromSessionIdentifier(string identifierFormat)
        {
            IList<string> parameterList = new List<string>();

            for (int i = 0; i < identifierFormat.Length; i++)
            {
                if (identifierFormat[i] == '$')
                {
                    int index = i;
                    i++;
                    for (; i < identifierFormat.Length; i++)
                    {
                        if (identifierFormat[i] == '$')
                        {
                            int endIndex= i;
                            string parameterName = identifierFormat.Substring(index + 1, endIndex - index - 1);
                            parameterList.Add(parameterName);
                            break;
                        }
                    }

                }
            }

            return parameterList;
        }

        public static string FormatDateInSessionIdentifier(string identifierFormat)
        {
            string modifiedSessionIdentifierFormat = identifierFormat;
            // Read once so that every token in one call uses the same instant.
            DateTime now = DateTime.Now;

            // The scan runs over the original string while Replace works on the copy, so each
            // token found replaces all of its occurrences; unlisted tokens such as %r or %n, and a
            // trailing '%', stay unchanged.
            for (int i = 0; i < identifierFormat.Length; i++)
            {
                if (identifierFormat[i] == '%')
                {
                    i++;
                    if (i < identifierFormat.Length)
                    {
                        string dateFormat = "%" + identifierFormat[i];

                        switch (identifierFormat[i])
                        {
                            // Both cases give a two-digit year by dropping the first two digits of
                            // the four-digit year; the other fields are zero-padded to two digits,
                            // so a month of 3 gives "03".
                            case 'Y':
                            case 'y':
                                modifiedSessionIdentifierFormat = modifiedSessionIdentifierFormat.Replace(dateFormat, now.Year.ToString().Substring(2));
                                break;
                            case 'm':
                                modifiedSessionIdentifierFormat = modifiedSessionIdentifierFormat.Replace(dateFormat, now.Month.ToString("D2"));
                                break;
                            case 'd':
                                modifiedSessionIdentifierFormat = modifiedSessionIdentifierFormat.Replace(dateFormat, now.Day.ToString("D2"));
                                break;
                            case 'H':
                                modifiedSessionIdentifierFormat = modifiedSessionIdentifierFormat.Replace(dateFormat, now.Hour.ToString("D2"));
                                break;
                            case 'M':
                                modifiedSessionIdentifierFormat = modifiedSessionIdentifierFormat.Replace(dateFormat, now.Minute.ToString("D2"));
                                break;
                            case 'S':
                                modifiedSessionIdentifierFormat = modifiedSessionIdentifierFormat.Replace(dateFormat, now.Second.ToString("D2"));
                                break;
                        }
                    }
                }
            }
            return modifiedSessionIdentifierFormat;
        }
    }
}
