using System;
using System.Linq;
using Xunit;
using ZenteRix.Api.Data.Events;
using ZenteRix.Api.Data.Events.EventPriorities;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.Models;

namespace ZenteRix.Tests.P057
{
    /// <summary>
    /// 057's event marker boxes (100 ns wide from a display start of 1000): an event lying exactly where one box ends
    /// and the next begins still gives the next box its priority.
    /// </summary>
    public class EventBoxingCacheBoundaryTests
    {
        [Fact]
        public void AnEventOnABoxEdgeMarksTheBoxItStarts()
        {
            var cache = new EventBoxingCache(null, null);
            cache.Initialize(1000);
            cache.BuildBoxes(null, false, new[] { Event(1250, EventPriority.Low), Event(1300, EventPriority.High) }, 100);

            var boxes = Array.Empty<EventPriorityFlags>();
            int count = 0, offset = 0;
            cache.GetEventsMarkerBlobsForDisplay(1000, 10, 100, ref boxes, ref count, ref offset);

            Assert.Equal(new[] { EventPriorityFlags.Low, EventPriorityFlags.High }, boxes.Take(count));
        }

        private static SessionEventItem Event(long timestamp, EventPriority priority) =>
            new SessionEventItem("E", 1, timestamp, "event", "group", priority, "status");
    }
}
