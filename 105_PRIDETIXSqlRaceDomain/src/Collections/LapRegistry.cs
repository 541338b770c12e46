namespace PRIDETIX.SqlRace.Domain.Collections;

using System;
using System.Collections.Generic;


using SqlRace.Domain.Interfaces;

/// <summary>
/// Tracks what laps exist in the system, by lap id and by instance identifier.
/// </summary>
internal class LapRegistry : ILapRegistry
{
    /// <summary>
    /// Lap ids and instance ids are stored separately, so an id stays here until a lap with that
    /// same value is removed; the two sets are never linked per lap.
    /// </summary>
    private readonly HashSet<int> lapIds = new();
    private readonly HashSet<Guid> instanceIds = new();

    /// <inheritdoc cref="ILapRegistry"/>
    public void Register(ILap lap)
    {
        // Zero means an unknown id, so it is never stored; such laps are found by instance
        // identifier alone.
        if (lap.LapId != 0)
        {
            lapIds.Add(lap.LapId);
        }

        instanceIds.Add(lap.InstanceIdentifier);
    }

    /// <inheritdoc cref="ILapRegistry"/>
    public bool Contains(ILap lap)
    {
        // If the lap id is the default lap id, then we can't match on it
        // We need to try to match on the instance id
        if (lap.LapId == 0)
        {
            // Only the instance identifier can match here, even if another lap with a real id
            // shares this identifier.
            return instanceIds.Contains(lap.InstanceIdentifier);
        }

        // Otherwise, we first try to match on the lap id
        if (lapIds.Contains(lap.LapId))
        {
            // Any registered lap with the same id counts, whatever its instance identifier.
            return true;
        }

        // If the above fails, then at least we should match on the instance id
        return instanceIds.Contains(lap.InstanceIdentifier);
    }

    /// <inheritdoc cref="ILapRegistry"/>
    public void Remove(ILap lap)
    {
        if (lap.LapId != 0)
        {
            lapIds.Remove(lap.LapId);
        }

        instanceIds.Remove(lap.InstanceIdentifier);
    }
}
