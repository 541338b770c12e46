/*
 * Declares wrapping raw sample data into a timed sample data result.
 */
using ZenteRix.Api.Data.Request;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmTimedSampleDataResultFactory
{
    ITimedSampleDataResult Create(ISampleData values);
}
