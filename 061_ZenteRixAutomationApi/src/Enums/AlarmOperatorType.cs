/*
 * COM-visible alarm comparison operators, numbered in order from LessThan 0 to GreaterThan 5.
 */
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Enums
{
    [ComVisible(true), Guid("2429AC4E-4566-4F8A-BE3F-628A6B7D2417")]
    public enum AlarmOperatorType
    {
        LessThan = 0,
        EqualsOrLessThan = 1,
        Equals = 2,
        NotEquals = 3,
        EqualsOrGreaterThan = 4,
        GreaterThan = 5
    }
}
