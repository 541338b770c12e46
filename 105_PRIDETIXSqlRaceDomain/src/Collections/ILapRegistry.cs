namespace PRIDETIX.SqlRace.Domain.Collections;


/// <summary>
/// Tracks what laps exist in the system, by lap id and by instance identifier.
/// </summary>
internal interface ILapRegistry
{
    /// <summary>
    /// Registers a lap
    /// </summary>
    void Register(ILap lap);

    /// <summary>
    /// Checks whether the provided lap is in the registry.
    /// </summary>
    /// <remarks>
    /// Matches on the lap id first, if it is set, and otherwise on the instance id.
    /// </remarks>
    bool Contains(ILap lap);

    /// <summary>
    /// Removes the specified lap from the collection
    /// </summary>
    void Remove(ILap lap);
}
