using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Enumerators;
using Autofac;
using SELNEVO.Core;
using Xunit;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Panning;
using ZenteRix.Api.Recorders;
using SessionState = ZenteRix.Api.Data.Sessions.SessionState;

namespace ZenteRix.Tests.ClientPlatform
{
    /// <summary>
    /// The set's panner plays a loaded session (one minute of data, a sample a second): the time base moves on by the
    /// wall time played times the rate until it is paused, or until it reaches the end of the data, where the panner
    /// pauses by itself. A session still being recorded loads live and the panner keeps its newest data in view, until the recorder ends its
    /// data and tells it has stopped.
    /// </summary>
    public class PannerTests
    {
        /// <summary>
        /// Times are in nanoseconds. Second is one second, so the data starts one second after
        /// zero.
        /// </summary>
        private const long Start = 1_000_000_000L;
        private const long Second = 1_000_000_000L;

        [Fact]
        public void PlayingAtRateTwoMovesTheTimebaseByTwiceTheTimePlayedUntilPaused()
        {
            using var container = SessionLoadingTests.BuildContainer();
            var set = SessionLoadingTests.LoadSessionFile(container, WriteMinuteSession());
            var compositeSession = set.PrimaryCompositeSession;
            // The window is one second long at the data's start, and its length must survive
            // playing.
            compositeSession.SetTimebase(Start, Start + Second, false);

            var played = Stopwatch.StartNew();
            set.PlayPanner(2, null);
            Thread.Sleep(300);
            set.PausePanner();
            played.Stop();

            var moved = compositeSession.Timebase.Start - Start;
            // The bounds are in nanoseconds. The lowest is 2 × 300 ms = 600,000,000. The highest
            // is twice the measured play time, since Stopwatch ticks are 100 ns each.
            Assert.InRange(moved, 2 * 300 * 1_000_000L, 2 * played.Elapsed.Ticks * 100);
            Assert.Equal(Second, compositeSession.Timebase.Length);
            Assert.Equal(PanningState.Paused, set.PannerState());
            // After the pause the window must stay where it stopped.
            Thread.Sleep(100);
            Assert.Equal(Start + moved, compositeSession.Timebase.Start);
        }

        [Fact]
        public void PannerPausesAtTheEndOfTheData()
        {
            using var container = SessionLoadingTests.BuildContainer();
            var set = SessionLoadingTests.LoadSessionFile(container, WriteMinuteSession());
            var compositeSession = set.PrimaryCompositeSession;
            compositeSession.SetTimebase(Start, Start + 10 * Second, false);
            var paused = new ManualResetEventSlim();
            set.PannerStateChanged += (s, e) =>
            {
                if (e.State == PanningState.Paused)
                {
                    paused.Set();
                }
            };

            // The data ends 60 s after Start. At rate 200, the 50 s left after the 10 s window
            // take about a quarter of a second of play.
            set.PlayPanner(200, null);

            Assert.True(paused.Wait(TimeSpan.FromSeconds(10)));
            // The panner stops with the window's end on the data's last sample, and the window's
            // length is unchanged.
            Assert.Equal(compositeSession.EndTime, compositeSession.Timebase.End);
            Assert.Equal(10 * Second, compositeSession.Timebase.Length);
        }

        [Fact]
        public void RecordingSessionLoadsLiveAndThePannerFollowsItsGrowingEnd()
        {
            using var container = SessionLoadingTests.BuildContainer();
            var file = Path.Combine(Directory.CreateTempSubdirectory("hostc-").FullName, "live.ssndb");
            Core.Initialize();
            var connection = $"DbEngine=SQLite;Data Source={file};Pooling=False";
            var configurationName = "hostc-config-" + Guid.NewGuid().ToString("N");
            using var recording = SessionManager.CreateSessionManager().CreateSession(connection, SessionKey.NewKey(), "Live 1", new DateTime(2024, 5, 1), "Session");
            P101.RecorderJobTests.UseLicensedWriter(recording.Session);
            var configuration = ConfigurationSetManager.CreateConfigurationSetManager().Create(connection, configurationName, "host test");
            configuration.AddChannel(new Channel(1, "vCar", Second, DataType.Signed16Bit, ChannelDataSourceType.Periodic));
            configuration.Commit();
            recording.Session.UseLoggingConfigurationSet(configurationName);
            // 11 samples of 2 bytes each, a second apart, cover Start to Start + 10 s.
            recording.Session.AddChannelData(1, Start, 11, new byte[22]);
            recording.Session.Flush();

            var set = SessionLoadingTests.LoadSessionFile(container, file);
            var compositeSession = set.PrimaryCompositeSession;
            Assert.Equal(SessionState.Live, compositeSession.State);
            compositeSession.SetTimebase(Start, Start + 2 * Second, false);
            set.PlayPanner();
            // 10 more samples from Start + 11 s bring the end to Start + 20 s, which the window
            // must follow.
            recording.Session.AddChannelData(1, Start + 11 * Second, 10, new byte[20]);
            recording.Session.Flush();

            Assert.True(SpinWait.SpinUntil(() => compositeSession.Timebase.End == Start + 20 * Second, TimeSpan.FromSeconds(10)));
            Assert.Equal(2 * Second, compositeSession.Timebase.Length);
            Assert.Equal(PanningState.Panning, set.PannerState());

            // Ending the data and then telling that the recorder went idle turns the session from
            // live to loaded and lets the panner pause.
            recording.Session.EndData();
            container.Resolve<ISignalBus>().Send(new RecorderStateChanged(DispatchProxy.Create<IRecorder, SessionLoadingTests.RecorderProxy>(), RecorderState.Recording, RecorderState.Idle));
            Assert.Equal(SessionState.Loaded, compositeSession.State);
            Assert.True(SpinWait.SpinUntil(() => set.PannerState() == PanningState.Paused, TimeSpan.FromSeconds(10)));
        }

        /// <summary>
        /// One minute of data: 61 samples holding 0 to 60, a second apart from Start, so the last
        /// is at Start + 60 s.
        /// </summary>
        private static string WriteMinuteSession()
        {
            var file = Path.Combine(Directory.CreateTempSubdirectory("hostc-").FullName, "minute.ssndb");
            SessionLoadingTests.WriteSession(file,
                configuration =>
                {
                    configuration.AddChannel(new Channel(1, "vCar", Second, DataType.Signed16Bit, ChannelDataSourceType.Periodic));
                    configuration.AddParameter(new Parameter("vCar:Chassis", "vCar", "car speed", 400, 0, 400, 0, 0, 0xFFFF, 0,
                        "speedConversion", new List<string>(), 1u, "Chassis"));
                },
                session => session.AddChannelData(1, Start, 61, Enumerable.Range(0, 61).SelectMany(i => BitConverter.GetBytes((short)i)).ToArray()));
            return file;
        }
    }
}
