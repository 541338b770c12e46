using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace PRIDETIX.SqlRace.Domain.IdentifierProcessor
{
    /// <summary>
    /// Contains helper methods for processing a session identifier.
    /// </summary>
    internal static class ResolveIdentifier
    {
        /// <summary>
        /// This method returns a list of parameter names from a message.
        /// A parameter name may appear more than once.
        /// </summary>
        /// <param name="unresolvedIdentifier">The unresolved identifier.</param>
        /// <returns>A list of names.</returns>
        internal static IList<string> ExtractParameterNames(string unresolvedIdentifier)
        {
            // Returns the names found between pairs of '$' signs, keeping duplicates. A name is
            // only kept if "$name$" occurs in the text, and it is trimmed first.
            var parameterNames = new List<string>();

            int start = 0;
            int stop = unresolvedIdentifier.IndexOf('$', start);
            
            if (stop < 0)
                return parameterNames; //No parameters - return empty list.
                
            // stop now points just past the first '$', where the first candidate name begins.
            stop++;

            // find parameter use between "$$" start stop end symbols
            while (stop != -1 && stop < unresolvedIdentifier.Length && (start = unresolvedIdentifier.IndexOf('$', stop)) != -1)
            {
                string parameterName = unresolvedIdentifier.Substring(stop, start - stop);
                parameterName = parameterName.Trim();

                // check whether usage is valid: $parameter$ is not allowed but $parameter1$(something)$parameterx$ 
                // is perfectly fine;-) 
                if (!string.IsNullOrEmpty(parameterName) && unresolvedIdentifier.Contains("$" + parameterName + "$"))
                {
                    parameterNames.Add(parameterName);
                }
                else
                {
                    // When the candidate is rejected, the search moves forward by one character
                    // and retries from there.
                    stop++;
                    continue;
                }

                // The search resumes after the closing '$', so that one '$' never closes one name
                // and also opens the next.
                stop = unresolvedIdentifier.IndexOf('$', start + 1);

                if (stop != -1)
                    stop++;
            }

            return parameterNames;
        }

        /// <summary>
        /// Maps each session detail tag to a display name. These tags are not replaced by
        /// FormatDateInIdentifier.
        /// </summary>
        internal static readonly IReadOnlyDictionary<string, string> PredefinedSessionDetailTags = new Dictionary<string, string>
        {
            {"%e", "Engine Description"},
            {"%c", "Circuit"           },
            {"%C", "Chassis number"    },
            {"%r", "Driver"            },
            {"%n", "Session Number"    },
            {"%t", "Race/Test"         },
            {"%a", "Car"               }
        };

        /// <summary>
        /// formats the percentage sign to the corresponding session details
        /// </summary>
        /// <param name="originalIdentifier"> The identifier to be checked </param>
        /// <param name="dateTime">  The date time to get the DateAndTime </param>
        /// <returns> return the formatted identifier with the respective tags replaced </returns>
        internal static string FormatDateInIdentifier(string originalIdentifier, DateTime dateTime)
        {
            // Scans the original text but replaces text in the copy. Replace swaps every
            // occurrence of a tag at once, so a repeated tag is handled on its first sighting.
            string updatedIdentifier = originalIdentifier;

            for (
                var identifierOffset = 0;
                identifierOffset < originalIdentifier.Length;
                identifierOffset++)
            {
                if (originalIdentifier[identifierOffset] == '%')
                {
                    // Skips the character after '%' so that it is not read as the start of a new
                    // tag. A trailing '%' is left unchanged.
                    identifierOffset++;
                    if (identifierOffset < originalIdentifier.Length)
                    {
                        string identifierKey = '%' + $"{originalIdentifier[identifierOffset]}";
                        // Both y and Y give the full year without padding, while the other fields
                        // are padded to two digits. Unknown letters are left as they are.
                        switch (originalIdentifier[identifierOffset])
                        {
                            case 'y':
                            case 'Y':
                                updatedIdentifier = updatedIdentifier.Replace(identifierKey, dateTime.Year.ToString());
                                break;

                            case 'm':
                                updatedIdentifier = updatedIdentifier.Replace(identifierKey, dateTime.Month.ToString("D2"));
                                break;

                            case 'd':
                                updatedIdentifier = updatedIdentifier.Replace(identifierKey, dateTime.Day.ToString("D2"));
                                break;

                            case 'H':
                                updatedIdentifier = updatedIdentifier.Replace(identifierKey, dateTime.Hour.ToString("D2"));
                                break;

                            case 'M':
                                updatedIdentifier = updatedIdentifier.Replace(identifierKey, dateTime.Minute.ToString("D2"));
                                break;

                            case 'S':
                                updatedIdentifier = updatedIdentifier.Replace(identifierKey, dateTime.Second.ToString("D2"));
                                break;
                        }
                    }
                }
            };
            return updatedIdentifier;
        }
    }
}
