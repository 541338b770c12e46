using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Enumerators;

public static class DataStatusTypeExtensions
{
    /// <summary>
    /// Check if the given DataStatus is set, including if this is a combination of DataStatus values
    /// </summary>
    /// <param name="dataStatus">The existing DataStatus value</param>
    /// <param name="value">The value to check for</param>
    public static bool IsFlagSet(this DataStatusType dataStatus, DataStatusType value)
    {
        // Returns true only when every bit of value is set in dataStatus, so a combined value
        // needs all its flags present. A zero value always returns true.
        return (dataStatus & value) == value;
    }
}
