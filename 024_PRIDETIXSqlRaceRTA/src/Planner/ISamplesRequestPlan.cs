/*
 * Samples request plan with data source, channel ranges and offset; cancellation takes an earliest
 * time and per-channel latest times.
 */
using SELNEVO.Configuration;
using SELNEVO.RTA.Model.Data;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.RTA.Planner
{
    internal interface ISamplesRequestPlan : IRequestPlan
    {
        ChannelDataSource DataSource { get; }
        ChannelRangeSet ChannelRanges { get; }
        uint LocalChannelOffset { get; }

        void Cancel(long earliestTime, IDictionary<uint, long> latestChannelTimes);
    }
}
