/*
 * Declares a disposable part that writes periodic sample bytes into a slot and reads back the
 * samples in a time range as a DataRef.
 */
using System;
using PRIDETIX.SqlRace.Common.Performance;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Periodic;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Utilities;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    internal interface IPeriodicSlotReaderWriter : IPartBase, IDisposable
    {
        PeriodicSlotReaderWriter SlotReaderWriter { get; }

        /// <summary>
        /// The position of the first sample and the sample count let a caller write a slice of a
        /// larger byte buffer into this slot.
        /// </summary>
        int AddChannelData(byte[] data, int positionOfFirstSample, int sampleCount,
            long sampleStartTimestamp);

        /// <summary>
        /// Takes only a start timestamp, so a caller can test a slot before writing samples that
        /// begin there.
        /// </summary>
        bool CanFit(long sampleStartTimestamp);

        DataRef GetSamplesInTimerange(long startTime, long endTime);
    }
}
