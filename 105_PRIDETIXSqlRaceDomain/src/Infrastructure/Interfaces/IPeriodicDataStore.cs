using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    /// <summary>
    /// Holds a periodic channel's data as time-ordered parts backed by slots.
    /// </summary>
    internal interface IPeriodicDataStore : IDisposable
    {
        /// <summary>
        /// Add the data to the current Periodic Data item, creating a new buffer as necessary
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="sampleCount"></param>
        /// <param name="data"></param>
        void AddChannelData(long startTime, int sampleCount, byte[] data);

        /// <summary>
        /// Returns a list of matching parts using the supplied the predicate
        /// </summary>
        /// <param name="func"></param>
        /// <returns></returns>
        IReadOnlyList<IPartBase> GetMatchingParts(Predicate<IPartBase> func);

        /// <summary>
        /// Gets the parts overlapping the given timerange ordered by the start of the timeranges of
        /// the buffers.
        /// </summary>
        /// <param name="startTime">Time range is inclusive of time points identified by the start</param>
        /// <param name="endTime">time point. When endTime is identified as -1, this recieves latest buffer</param>
        /// <returns>Returns the enumerable buffers. It can hold zero, one or many buffers</returns>
        IReadOnlyList<IPeriodicSlotReaderWriter> GetPartsOverlappingTimeRange(long startTime, long endTime);
    }
}
