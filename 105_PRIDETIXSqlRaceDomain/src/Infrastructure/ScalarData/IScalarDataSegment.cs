using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.ScalarData
{
    /// <summary>
    /// A slot-backed block of timestamped scalar records.
    /// </summary>
    internal interface IScalarDataSegment : IPartBase, IDisposable
    {
        /// <summary>
        /// Span from the first timestamp to the last one added.
        /// </summary>
        TimeRange TimeRange { get; }

        /// <summary>
        /// Once this is set, new data needs another segment.
        /// </summary>
        bool IsFull { get; }

        /// <summary>
        /// Adds the scalar data
        /// </summary>
        /// <param name="timestamp"></param>
        /// <param name="data"></param>
        void Add(long timestamp, byte[] data);

        /// <summary>
        /// Gets the channel data
        /// </summary>
        /// <param name="startTimestamp"></param>
        /// <param name="endTimestamp"></param>
        /// <param name="scalarDataCell"></param>
        /// <returns></returns>
        List<KeyValuePair<long, byte[]>> GetChannelData(long startTimestamp, long endTimestamp,
            ScalarDataCell scalarDataCell);
    }
}
