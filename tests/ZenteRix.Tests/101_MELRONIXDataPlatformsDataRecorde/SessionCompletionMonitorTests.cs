using System;
using System.Collections.Generic;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.SessionManagement;
using Xunit;
using TestLogger = ZenteRix.Tests.P102.TestLogger;

namespace ZenteRix.Tests.P101
{
    /// <summary>
    /// A session end that comes while one of its streams is still open waits for that stream, and
    /// the session is ended when the stream stops.
    /// </summary>
    public class SessionCompletionMonitorTests
    {
        [Fact]
        public void AnEndThatWaitsForAnOpenStreamEndsTheSessionWhenTheStreamStops()
        {
            var writer = new EndWriter();
            var monitor = new SessionCompletionMonitor(writer, new TestLogger());
            var completed = new List<string>();
            monitor.SessionCompleted += (_, key) => completed.Add(key);

            monitor.OnStreamStarted("session-1", "Main");
            monitor.OnSessionStopped("session-1");
            Assert.Empty(writer.Ended);

            monitor.OnStreamStopped(new StreamStoppedMessage("Source", "session-1", "Main", DateTime.UtcNow));
            Assert.Equal(new[] { "session-1" }, writer.Ended);
            Assert.Equal(new[] { "session-1" }, completed);
        }

        private sealed class EndWriter : IEndSessionSqlRaceWriter
        {
            public List<string> Ended { get; } = new();
            public event EventHandler<string> SessionStopped { add { } remove { } }
            public void EndSession(string sessionKey) => Ended.Add(sessionKey);
        }
    }
}
