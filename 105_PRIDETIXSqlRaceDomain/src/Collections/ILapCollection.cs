/*
 * Declares a persistable Lap list exposing the fastest lap, lap data items, constants and maps. It
 * also has a settable debounce period, Update, and predicate-based RemoveAll.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Collections
{
    public interface ILapCollection : IPersistableCollection<Lap>
	{
        Lap FastestLap { get; }
        SessionDataItemsCollection<LapDataItem> LapItems { get; }
        SessionDataItemsCollection<LapConstant> Constants { get; }
        long DebouncePeriod { get; set; }
        MapCollection<LapMapBase> Maps { get; }

        void Update(Lap lap);
        bool RemoveAll(Predicate<Lap> func);
    }
}
