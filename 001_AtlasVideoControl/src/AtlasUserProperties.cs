/*
 * Reads and writes named user properties on an ATLAS workbook through COM interop. Each COM
 * wrapper it fetches is released with FinalReleaseComObject before returning. The getter falls
 * back to default(T) when the name is absent or the stored value has another type.
 */
using System.Linq;
using System.Runtime.InteropServices;

namespace AtlasVideoControl
{
    public static class AtlasUserProperties
    {
        public static T GetUserProperty<T>(ATLAS.Workbook workbook, string propertyName)
        {
            var userProperties = workbook.UserProperties;
            var property = default(T);
            // The collection is walked once here and again below, so First only runs once the name
            // is known to exist.
            if (ContainsProperty(userProperties, propertyName))
            {
                var uProperty = userProperties.Cast<ATLAS.UserProperty>().First(userProperty => userProperty.Name == propertyName);
                // The check is a strict type test, so a stored double of 5.0 read as int yields 0.
                if (uProperty.Value is T)
                {
                    property = (T) uProperty.Value;
                }
                Marshal.FinalReleaseComObject(uProperty);
            }
            // Released whether or not the property was found.
            Marshal.FinalReleaseComObject(userProperties);
            return property;
        }

        public static void SetUserProperty<T>(ATLAS.Workbook workbook, string name, T value)
        {
            var userProperties = workbook.UserProperties;
            userProperties.Add(name, value);
            Marshal.FinalReleaseComObject(userProperties);
        }

        private static bool ContainsProperty(ATLAS.UserProperties userProperties, string propertyName)
        {
            return userProperties.Cast<ATLAS.UserProperty>().Any(userProperty => userProperty.Name == propertyName);
        }
    }
}
