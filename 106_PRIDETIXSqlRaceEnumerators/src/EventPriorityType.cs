namespace PRIDETIX.SqlRace.Enumerators;

/// <summary>
/// Ordered from most to least urgent, so High has the lowest underlying value.
/// </summary>
public enum EventPriorityType
{
    High,
    Medium,
    Low,
    Debug,
    // Appended after Debug so the stored values of the members above stay as they were.
    Critical,
    Warning,
    Informational
}
