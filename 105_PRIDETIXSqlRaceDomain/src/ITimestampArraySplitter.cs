using System.Collections.Generic;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Splits sample requests into per-session pieces so each piece is read from one session.
    /// </summary>
    internal interface ITimestampArraySplitter
    {
        /// <summary>
        /// Creates a list of ranges from a discrete timestamp array (tick differences may vary). A
        /// tick difference outside a given accepted threshold will create a new range
        /// in the list, thus splitting the array into chunks (in some cases) representing proper
        /// timeslices to be used when requesting sample data.
        /// </summary>
        /// <param name="numberOfSamples"></param>
        /// <param name="sampleInterval"></param>
        /// <param name="startTime"></param>
        /// <param name="sessionTimeranges">The list of sessions to use to split.</param>
        IList<SessionSampleCountSegment> Split(int numberOfSamples, long sampleInterval, long startTime, IList<SessionTimerange> sessionTimeranges);

        /// <summary>
        /// Creates a list of ranges from a discrete timestamp array (tick differences may vary). A
        /// tick difference outside a given accepted threshold will create a new range
        /// in the list, thus splitting the array into chunks (in some cases) representing proper
        /// timeslices to be used when requesting sample data.
        /// </summary>
        /// <param name="timestamps"></param>
        /// <param name="sessionTimeranges">The list of sessions to use to split.</param>
        IList<SessionTimstampsSegment> Split(long[] timestamps, IList<SessionTimerange> sessionTimeranges);
    }
}
