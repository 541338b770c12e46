namespace PRIDETIX.SqlRace.Domain.Collections;

using System;

/// <summary>
/// Contains event details for a lap occurance.
/// </summary>
public class LapEventArgs : EventArgs
{
    public LapEventArgs(SELNEVO.Core.SessionKey sessionKey, Lap lap)
    {
        this.SessionKey = sessionKey;
        this.Lap = lap;
    }

    public SELNEVO.Core.SessionKey SessionKey { get; }

    public Lap Lap { get; }
}
