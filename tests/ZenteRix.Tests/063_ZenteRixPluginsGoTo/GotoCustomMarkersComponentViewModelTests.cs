using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reflection;
using SELNEVO.Core;
using Xunit;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Plugins.GoTo.ViewModels.MarkerComponents;
using ZenteRix.Plugins.GoTo.ViewModels.MarkerItems;

namespace ZenteRix.Tests.P063
{
    public class GotoCustomMarkersComponentViewModelTests
    {
        [Fact]
        public void SyncItemsListsEachSessionsMarkersInTimeOrderWithSeparatorsAndKeepsACopiedSelection()
        {
            var first = new SessionKey(Guid.NewGuid());
            var second = new SessionKey(Guid.NewGuid());
            var copiedFrom = Guid.NewGuid();
            // Markers are given out of time order. The lap trigger must not appear in the custom
            // list.
            var markers = new (IMarker, SessionKey)[]
            {
                (new Marker("late", 300, null, "MARKER"), first),
                (new Marker("lap", 50, 90, "lapTrigger"), first),
                (new Marker("early", 100, 200, "MARKER"), first),
                (new Marker("copy", 400, null, "MARKER", copiedFrom), second),
            };
            var session = Fake<ICompositeSessionController>.Create(new Dictionary<string, object>
            {
                ["Markers"] = markers.ToImmutableList(), ["StartTime"] = 0L, ["EndTime"] = 1000L,
            });
            var schedulers = Fake<IDispatcherSchedulerProvider>.Create(new Dictionary<string, object> { ["Dispatcher"] = ImmediateScheduler.Instance });
            var component = new GotoCustomMarkersComponentViewModel(schedulers);

            // Selecting by the id a marker was copied from must select the copy.
            component.SyncItems(session, selectedMarkerId: copiedFrom);

            var items = component.Items.ToList();
            // The first session's markers are sorted by start, then a separator (no label), then
            // the second session's marker.
            Assert.Equal(new[] { "early", "late", null, "copy" }, items.Select(x => (x as IGoToMarkerItemViewModel)?.Label));
            // The separator is the shared Empty instance, not a new item.
            Assert.Same(GotoSeparatorMarkerItemViewModel.Empty, items[2]);
            var late = (IGoToMarkerItemViewModel)items[1];
            Assert.Equal((300L, 1000L, false), (late.StartTime, late.EndTime, late.IsRange));
            Assert.Equal("copy", ((IGoToMarkerItemViewModel)component.SelectedItem).Label);
        }

        private sealed class Marker : IMarker
        {
            /// <summary>
            /// Without a previous id, PreviousMarkerGuid is the marker's own guid.
            /// </summary>
            public Marker(string label, long? start, long? end, string type, Guid? previous = null)
            {
                Label = label; StartTimestamp = start; EndTimestamp = end; MarkerType = type;
                MarkerGuid = Guid.NewGuid(); PreviousMarkerGuid = previous ?? MarkerGuid;
            }

            public string Label { get; }
            public long? StartTimestamp { get; }
            public long? EndTimestamp { get; }
            public Guid MarkerGuid { get; }
            public Guid PreviousMarkerGuid { get; }
            public string Description => string.Empty;
            public string MarkerType { get; }
            public ImmutableList<IMarkerProperty> Properties => ImmutableList<IMarkerProperty>.Empty;
            public bool IsTransient => false;
        }

        /// <summary>
        /// Answers the interface's property getters from a dictionary; anything else returns the default.
        /// </summary>
        public class Fake<T> : DispatchProxy
        {
            private IDictionary<string, object> values;

            public List<(string Name, object[] Args)> Calls { get; } = new List<(string, object[])>();

            /// <summary>
            /// Casts the proxy back to its fake so the recorded calls can be read.
            /// </summary>
            public static Fake<T> Of(T proxy) => (Fake<T>)(object)proxy;

            public static T Create(IDictionary<string, object> values)
            {
                var proxy = DispatchProxy.Create<T, Fake<T>>();
                ((Fake<T>)(object)proxy).values = values;
                return proxy;
            }

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                Calls.Add((targetMethod.Name, args));
                // A getter is looked up by its property name without "get_"; any other method is
                // looked up by its own name.
                var name = targetMethod.Name.StartsWith("get_", StringComparison.Ordinal) ? targetMethod.Name.Substring(4) : targetMethod.Name;
                if (values.TryGetValue(name, out var value))
                {
                    return value;
                }

                // Value types get their default so that unboxing a null return does not throw;
                // void and reference returns get null.
                return targetMethod.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void) ? Activator.CreateInstance(targetMethod.ReturnType) : null;
            }
        }
    }
}
