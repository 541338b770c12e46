using System.Collections.Generic;
using System.Reflection;
using SELNEVO.Core;
using Xunit;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.F1Timeline.Helpers;

namespace ZenteRix.Tests.P011
{
    /// <summary>
    /// The timeline lays the laps of a session end to end: the time between two laps takes no room, a time maps to its
    /// place on the timeline (a fraction of the laps' length) and a place maps back to that time.
    /// </summary>
    public sealed class TimelinePositionTests
    {
        [Fact]
        public void TimeBetweenLapsIsLeftOutOfTheTimeline()
        {
            var session = Session.Create(0, 100, new Lap(0, 40), new Lap(60, 100));

            var range = CompositeSessionHelper.GetSessionRange(session);
            var position = CompositeSessionHelper.CalculatePercentagePosition(70, session, range);

            Assert.Equal(80, range);
            Assert.Equal(0.625, position);
            Assert.Equal(70, CompositeSessionHelper.GetTimeFromPercentualIntoSession(session, position));
        }

        [Fact]
        public void ASessionWithoutLapsTakesItsDurationAsTheTimeline()
        {
            var session = Session.Create(1000, 1100);

            Assert.Equal(100, CompositeSessionHelper.GetSessionRange(session));
            Assert.Equal(1050, CompositeSessionHelper.GetTimeFromPercentualIntoSession(session, 0.5));
        }

        private sealed class Lap : ILap
        {
            public Lap(long startTime, long endTime)
            {
                StartTime = startTime;
                EndTime = endTime;
            }

            public int LapId => 0;
            public SessionKey SessionKey => default;
            public string Name => null;
            public short Number => 0;
            public long StartTime { get; }
            public long? EndTime { get; }
            public long? LapTime => EndTime - StartTime;
            public TriggerSource TriggerSource => default;
            public string Identifier => null;
            public bool IsSignificantLap => true;
            public bool IsFastest => false;
        }

        /// <summary>
        /// A composite session that has a start, an end and laps (what the timeline reads of it).
        /// </summary>
        public class Session : DispatchProxy
        {
            private long startTime;
            private long endTime;
            private IReadOnlyList<ILap> laps;

            public static ICompositeSessionController Create(long startTime, long endTime, params ILap[] laps)
            {
                var session = DispatchProxy.Create<ICompositeSessionController, Session>();
                var proxy = (Session)(object)session;
                proxy.startTime = startTime;
                proxy.endTime = endTime;
                proxy.laps = laps;
                return session;
            }

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                return targetMethod.Name switch
                {
                    "get_StartTime" => startTime,
                    "get_EndTime" => endTime,
                    "get_Laps" => laps,
                    _ => throw new System.NotSupportedException(targetMethod.Name)
                };
            }
        }
    }
}
