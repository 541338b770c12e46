using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Threading;
using Autofac;
using Xunit;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Signals;
using ZenteRix.Client.Platform.AxisMapping;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models.XAxis;
using ZenteRix.Plugins.WaveformDisplay.Models.Zoom;
using ZenteRix.Tests.ClientPlatform;

namespace ZenteRix.Tests.P057
{
    /// <summary>
    /// 057's zoom undo over the program's composite session of a loaded session file: bubble zooms record the range
    /// they left in the session's zoom history, an undo goes back one step, an undo of all goes back to the first range
    /// and empties the history, and with no history left the undo only reports it on the status bar.
    /// </summary>
    public class TimebasePanAndZoomAssistantTests
    {
        [Fact]
        public void UndoZoomGoesBackOneStepOrToTheFirstRangeThenReportsNoHistory()
        {
            using var container = SessionLoadingTests.BuildContainer();
            var set = SessionLoadingTests.LoadSessionFile(container);
            var session = set.PrimaryCompositeSession;
            var signalBus = container.Resolve<ISignalBus>();
            var messages = new List<string>();
            using var subscription = signalBus.Subscribe<StatusMessage>(m => messages.Add(m.Data.Text));
            var mapping = new TimeXAxisMappingInstance(set);
            var assistant = new TimebasePanAndZoomAssistant(new AnySet(), new CallingThreadSchedulers(), mapping, new GenericXAxisAssistant(mapping), signalBus);

            var first = new DataRange(session.Timebase.Start, session.Timebase.End);
            var second = new DataRange(first.Start, first.Start + first.Length / 2);
            var third = new DataRange(second.Start, second.Start + second.Length / 2);
            assistant.ZoomIn(set, first, 0, 1, second, Guid.NewGuid());
            assistant.ZoomIn(set, second, 0.25, 0.5, third, Guid.NewGuid());
            Assert.Equal((third.Start, third.End), (session.Timebase.Start, session.Timebase.End));

            var undone = assistant.UndoZoom(set, false);
            Assert.Equal(0.25, undone.ZoomOffset);
            Assert.Equal((second.Start, second.End), (session.Timebase.Start, session.Timebase.End));
            Assert.True(session.CanUndoZoom);

            assistant.ZoomIn(set, second, 0.5, 0.5, third, Guid.NewGuid());
            undone = assistant.UndoZoom(set, true);
            Assert.Equal(0, undone.ZoomOffset);
            Assert.Equal((first.Start, first.End), (session.Timebase.Start, session.Timebase.End));
            Assert.False(session.CanUndoZoom);

            Assert.Null(assistant.UndoZoom(set, false));
            Assert.Equal((first.Start, first.End), (session.Timebase.Start, session.Timebase.End));
            Assert.Contains(ZenteRix.Plugins.WaveformDisplay.Properties.Resources.StatusMessageUndoZoomNoHistory, messages);
        }

        private sealed class AnySet : ISessionValidator
        {
            public bool ShouldDisplayProcessingExecute(ICompositeSessionContainerController compositeSessionContainerController) => compositeSessionContainerController != null;
        }

        /// <summary>
        /// The UI dispatcher is WPF's; here the calls run on the calling thread.
        /// </summary>
        private sealed class CallingThreadSchedulers : IDispatcherSchedulerProvider
        {
            public IScheduler Dispatcher => ImmediateScheduler.Instance;

            public IScheduler BackgroundDispatcher => ImmediateScheduler.Instance;

            public IScheduler TaskPool => ImmediateScheduler.Instance;

            public IScheduler NewThread => ImmediateScheduler.Instance;

            public SynchronizationContext ImmediateDispatcher { get; } = new SynchronizationContext();
        }
    }
}
