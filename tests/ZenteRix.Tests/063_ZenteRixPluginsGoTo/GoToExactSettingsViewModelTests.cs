using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Concurrency;
using SELNEVO.Core;
using Xunit;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Plugins.GoTo.Enums;
using ZenteRix.Plugins.GoTo.ViewModels;
using ZenteRix.Plugins.GoTo.ViewModels.MarkerComponents;
using Fake = ZenteRix.Tests.P063.GotoCustomMarkersComponentViewModelTests.Fake<ZenteRix.Api.Data.Sessions.ICompositeSessionController>;

namespace ZenteRix.Tests.P063
{
    public class GoToExactSettingsViewModelTests
    {
        [Fact]
        public void TimeFromStartOfLapPutsTheCursorThatFarIntoTheSelectedLap()
        {
            var key = new SessionKey(Guid.NewGuid());
            // Two back-to-back laps: 1000 to 4000 and 4000 to 9000.
            var laps = new (IMarker, SessionKey)[] { (new Lap(1000, 4000), key), (new Lap(4000, 9000), key) };
            var session = Fake.Create(new Dictionary<string, object>
            {
                ["Markers"] = laps.ToImmutableList(), ["StartTime"] = 0L, ["EndTime"] = 10000L, ["State"] = SessionState.Historical,
            });
            // The immediate scheduler runs dispatcher work inline, so the command's effects exist
            // before the assertions.
            var schedulers = GotoCustomMarkersComponentViewModelTests.Fake<IDispatcherSchedulerProvider>.Create(new Dictionary<string, object> { ["Dispatcher"] = ImmediateScheduler.Instance });
            var viewModel = new GoToExactSettingsViewModel(null, schedulers, new GotoLapMarkersComponentViewModel(schedulers));

            viewModel.Session = session;
            viewModel.SelectedDefinition = ExactSettingDefinitions.StartLapTime;
            // 500 into the lap. The expected 1500 is the first lap's start of 1000 plus 500.
            viewModel.TimeValue = 500;
            viewModel.GoToCommand.Execute(null);

            // The fake records every call, and exactly one SetPoint must have been made.
            var setPoint = Fake.Of(session).Calls.Single(c => c.Name == "SetPoint");
            Assert.Equal(1500L, setPoint.Args[0]);
        }

        /// <summary>
        /// Its PreviousMarkerGuid equals its own guid, so the lap is not a copy of another marker.
        /// </summary>
        private sealed class Lap : IMarker
        {
            public Lap(long start, long end)
            {
                StartTimestamp = start; EndTimestamp = end; MarkerGuid = Guid.NewGuid();
            }

            public string Label => "Lap";
            public long? StartTimestamp { get; }
            public long? EndTimestamp { get; }
            public Guid MarkerGuid { get; }
            public Guid PreviousMarkerGuid => MarkerGuid;
            public string Description => string.Empty;
            public string MarkerType => "lapTrigger";
            public ImmutableList<IMarkerProperty> Properties => ImmutableList<IMarkerProperty>.Empty;
            public bool IsTransient => false;
        }
    }
}
