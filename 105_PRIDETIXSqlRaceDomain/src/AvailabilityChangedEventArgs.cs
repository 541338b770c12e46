/*
 * Passes a fixed availability flag to event handlers; the value is set once in the constructor.
 */
using System;

namespace PRIDETIX.SqlRace.Domain;

public sealed class AvailabilityChangedEventArgs : EventArgs
{
    readonly bool available;

    public AvailabilityChangedEventArgs(bool available)
    {
        this.available = available;
    }

    public bool Available
    {
        get { return available; }
    }

}
