/*
 * Declares the internal side of the lap collection. It has events for lap started, lap completed
 * and new fastest lap, and bulk setters for constants, items and maps. UpdateLastLapEndTime takes
 * the session end time.
 */
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Collections
{
    internal interface ILapCollectionInternal : IPersistableCollectionInternal<Lap>
    {
        event EventHandler<LapEventArgs> LapCompleted;
        event EventHandler<LapEventArgs> LapStarted;
        event EventHandler<LapEventArgs> NewFastestLap;

        bool RemoveAll(Predicate<Lap> func);
        void SetConstants(IList<LapConstant> constants);
        void SetItems(ICollection<LapDataItem> items);
        void SetMaps(ICollection<LapMapBase> maps);
        void UpdateLastLapEndTime(long sessionEndTime);
    }
}
