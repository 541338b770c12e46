/*
 * Turns sample data into a read-only list of TimedSampleData, either by pairing up the parallel
 * arrays of a ParameterValues or by wrapping an existing list.
 */
using System.Collections.Generic;
using ZenteRix.Plugins.Alarm.Interfaces;
using SELNEVO.Core;

namespace ZenteRix.Plugins.Alarm.Models
{
    internal sealed class TimedSampleDataResult : ITimedSampleDataResult
    {
        public TimedSampleDataResult(ParameterValues values)
        {
            var timedSampleDatas = new List<TimedSampleData>(values.SampleCount);
            // Reads index i from Data, Timestamp and DataStatus together, so each array needs at
            // least SampleCount entries; a SampleCount of 0 yields an empty list.
            for (var i = 0; i < values.SampleCount; i++)
            {
                var data = values.Data[i];
                var times = values.Timestamp[i];
                var status = values.DataStatus[i];

                timedSampleDatas.Add(new TimedSampleData(times, data, status));
            }

            this.TimedDatas = timedSampleDatas.AsReadOnly();
        }

        public TimedSampleDataResult(List<TimedSampleData> timedSampleDatas)
        {
            // Wraps rather than copies, so later changes to the passed list show through
            // TimedDatas.
            this.TimedDatas = timedSampleDatas.AsReadOnly();
        }

        public IReadOnlyList<TimedSampleData> TimedDatas { get; }
    }
}
