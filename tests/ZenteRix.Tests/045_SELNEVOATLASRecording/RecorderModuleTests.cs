using System;
using System.IO;
using System.Linq;
using PRIDETIX.SqlRace.Domain;
using SELNEVO.ATLAS.Recording;
using Xunit;

namespace ZenteRix.Tests.P045
{
    public class RecorderModuleTests
    {
        /// <summary>
        /// A recording is a SQL Race session on the recorder's connection, named by the recorder's
        /// identifier and holding its session details; it is closed when recording stops.
        /// </summary>
        [Fact]
        public void RecordingMakesASessionWithTheDetailsAndStopClosesIt()
        {
            // A fresh folder on each run, so the session file starts out empty.
            var folder = Directory.CreateTempSubdirectory("p045-").FullName;
            Core.Initialize();
            var connection = $"DbEngine=SQLite;Data Source={Path.Combine(folder, "recorded.ssndb")};Pooling=False";
            var recorder = Recorders.CreateDataServerTelemetryRecorder();
            var states = new System.Collections.Generic.List<RecorderState>();
            recorder.OnStatusChanged += states.Add;

            // The same connection string serves all three connection arguments.
            Assert.True(recorder.SetSQLRaceConnection(Guid.NewGuid(), "SqLite", connection, connection, connection, false));
            recorder.SetSessionIdentifier("Run 7");
            recorder.SetSessionDetail("Driver", "A. Driver");
            recorder.StartRecording();
            // The key is read while recording, and it is used to reload the session after it has
            // been closed.
            var key = (SELNEVO.Core.SessionKey)recorder.SessionKey;
            recorder.StopRecording();

            // Exactly two transitions: start gives ManualRecording, stop gives Idle.
            Assert.Equal(new[] { RecorderState.ManualRecording, RecorderState.Idle }, states);
            using var loaded = SessionManager.CreateSessionManager().Load(key, connection);
            Assert.Equal("Run 7", loaded.Session.Identifier);
            Assert.Equal("A. Driver", loaded.Session.Items.Single(x => x.Name == "Driver").Value);
        }
    }
}
