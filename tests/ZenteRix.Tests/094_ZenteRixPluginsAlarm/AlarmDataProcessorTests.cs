using System.Collections.Generic;
using System.Linq;
using SELNEVO.Core;
using Xunit;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.Alarm.Models;
using ZenteRix.Plugins.Alarm.Services;
using ZenteRix.Plugins.Alarm.Signal;

namespace ZenteRix.Tests.P094
{
    public class AlarmDataProcessorTests
    {
        /// <summary>
        /// Times are in nanoseconds; one millisecond is 1,000,000.
        /// </summary>
        private const long Ms = 1000000L;

        // The alarm function's output (1 while the threshold condition holds) at 50 ms steps, run through the processor.
        private static List<long> TriggerTimes(AlarmDefinition definition, params double[] values)
        {
            var bus = new SignalBus();
            var triggered = new List<long>();
            // The subscription is disposed when the method returns, after the trigger times are
            // collected.
            using var subscription = bus.Subscribe<AlarmTriggered>(s => triggered.Add(s.Data.TimeNs));
            var session = new AlarmSession(new AlarmInfo(definition), CompositeSessionIdentifier.Empty, null, AlarmRunMethod.Live, default);
            // Sample i falls at (i + 1) × 50 ms, so the first is at 50 ms, not 0.
            var samples = values.Select((v, i) => new TimedSampleData((i + 1) * 50 * Ms, v, DataStatusType.Sample)).ToList();

            // The list is read as soon as ProcessData returns, so triggers must be published
            // during the call.
            new AlarmDataProcessorService(bus, null, null).ProcessData(new AlarmDataProcessRequestData(session, new TimedSampleDataResult(samples)));
            return triggered;
        }

        [Fact]
        public void ATrueRunTriggersAtOnceThenAgainEachReTriggerPeriodAndAfterGoingFalse()
        {
            // With no trigger period, a trigger fires at 100 ms and again at 200 ms, 100 ms later.
            // At 250 ms only 50 ms have passed. After the false sample at 300 ms, 350 fires at
            // once.
            var definition = new AlarmDefinition { ReTriggerPeriod = 100 };

            // 50 ms: 0, 100: 1, 150: 1, 200: 1, 250: 1, 300: 0, 350: 1
            Assert.Equal(new[] { 100 * Ms, 200 * Ms, 350 * Ms }, TriggerTimes(definition, 0, 1, 1, 1, 1, 0, 1));
        }

        [Fact]
        public void ATriggerPeriodNeedsTheConditionTrueThatLongAndAFalseSampleRestartsIt()
        {
            // A re-trigger period of 1000 ms keeps the 350 ms sample from firing a second time.
            var definition = new AlarmDefinition { TriggerPeriod = 100, ReTriggerPeriod = 1000 };

            // true from 50 to 100 ms (50 ms), false, then true from 200 ms: 100 ms reached at 300 ms
            Assert.Equal(new[] { 300 * Ms }, TriggerTimes(definition, 1, 1, 0, 1, 1, 1, 1));
        }
    }
}
