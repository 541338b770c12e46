/*
 * Parses a string into an enum member of type T.
 */
namespace PRIDETIX.SqlRace.Common.Extensions
{
    using System;
    using System.ComponentModel;

    public static class EnumExtensions
    {
        /// <summary>
        /// The receiver value is not used; T alone picks the enum type. IsDefined matches member
        /// names case-sensitively, so a wrong case returns false.
        /// </summary>
        public static bool TryParse<T>(this Enum theEnum, string valueToParse, out T returnValue)
        {
            returnValue = default(T);

            if (Enum.IsDefined(typeof(T), valueToParse))
            {
                var convertor = TypeDescriptor.GetConverter(typeof(T));
                returnValue = (T)convertor.ConvertFromString(valueToParse);
                return true;
            }

            return false;
        }
    }
}
