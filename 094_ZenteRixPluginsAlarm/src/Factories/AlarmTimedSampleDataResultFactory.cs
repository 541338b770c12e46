using System.Collections.Generic;
using ZenteRix.Api.Data.Request;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Factories
{
    /// <summary>
    /// Pairs the values, timestamps and statuses of a data request, index by index, into timed
    /// samples.
    /// </summary>
    internal sealed class AlarmTimedSampleDataResultFactory : IAlarmTimedSampleDataResultFactory
    {
        public ITimedSampleDataResult Create(ISampleData values)
        {
            var samples = new List<TimedSampleData>(values.Data.Length);
            for (var i = 0; i < values.Data.Length; i++)
            {
                samples.Add(new TimedSampleData(values.Timestamps[i], values.Data[i], values.DataStatus[i]));
            }

            return new TimedSampleDataResult(samples);
        }
    }
}
