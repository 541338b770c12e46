using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reflection;
using Xunit;
using ZenteRix.Api;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Diagnostics;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Plugins.Profiler.Properties;
using ZenteRix.Plugins.Profiler.Services;

namespace ZenteRix.Tests.P093
{
    /// <summary>
    /// Every collaborator is a recording proxy, so the test sees only calls made on the profiler
    /// and the menu.
    /// </summary>
    public class AtlasProfilingServiceTests
    {
        /// <summary>
        /// Records every call made on the interface; schedulers run work at once, bools answer true.
        /// </summary>
        public class Recorder : DispatchProxy
        {
            /// <summary>
            /// Each call's name and arguments, in call order.
            /// </summary>
            public List<(string Name, object[] Args)> Calls { get; } = new List<(string, object[])>();

            /// <summary>
            /// Returns the same object twice, once typed as T for the service and once as Recorder
            /// for reading its calls.
            /// </summary>
            public static (T Proxy, Recorder Recorder) Create<T>()
            {
                var proxy = DispatchProxy.Create<T, Recorder>();
                return (proxy, (Recorder)(object)proxy);
            }

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                Calls.Add((targetMethod.Name, args));
                // ImmediateScheduler runs work during the call, so menu changes are recorded
                // before the assertions run.
                if (targetMethod.ReturnType == typeof(IScheduler))
                {
                    return ImmediateScheduler.Instance;
                }

                // Any other return type gets null, including from the signal bus.
                return targetMethod.ReturnType == typeof(bool) ? true : null;
            }
        }

        /// <summary>
        /// The state is the last SetIsEnabled call whose path matches exactly, element by element;
        /// Args[0] is the flag and Args[1] the path.
        /// </summary>
        private static string State(Recorder menu, params string[] path)
        {
            var calls = menu.Calls.Where(c => c.Name == nameof(IMenuManager.SetIsEnabled) && ((string[])c.Args[1]).SequenceEqual(path)).ToList();
            return calls.Count == 0 ? "untouched" : ((bool)calls.Last().Args[0] ? "enabled" : "disabled");
        }

        [Fact]
        public void MemoryProfilingStartsAndStopsTheProfilerAndSwapsTheMenuStates()
        {
            var (menu, menuCalls) = Recorder.Create<IMenuManager>();
            var (profiler, profilerCalls) = Recorder.Create<IProfilingService2>();
            var (schedulers, _) = Recorder.Create<ISchedulerProvider>();
            var (signalBus, _) = Recorder.Create<ISignalBus>();
            var service = new AtlasProfilingService(profiler, signalBus, schedulers, menu);
            var memory = new[] { Resources.MenuItemTools, Resources.MenuItemProfiler, Resources.MenuItemMemory2 };
            var performance = new[] { Resources.MenuItemTools, Resources.MenuItemProfiler, Resources.MenuItemPerformance2 };

            // Starting must call StartMemoryProfiling and nothing else on the profiler.
            service.StartMemoryProfiling2();

            Assert.Equal(new[] { nameof(IProfilingService2.StartMemoryProfiling) }, profilerCalls.Calls.Select(c => c.Name));
            Assert.Equal("disabled", State(menuCalls, memory.Append(Resources.MenuItemStartProfiling).ToArray()));
            Assert.Equal("enabled", State(menuCalls, memory.Append(Resources.MenuItemStopProfiling).ToArray()));
            Assert.Equal("enabled", State(menuCalls, memory.Append(Resources.MenuItemSnapshot).ToArray()));
            Assert.Equal("enabled", State(menuCalls, memory));
            // The performance menu is disabled while memory profiling runs.
            Assert.Equal("disabled", State(menuCalls, performance));

            service.StopMemoryProfiling2();

            // Last call, because the first recorded call is the start.
            Assert.Equal(nameof(IProfilingService2.StopMemoryProfiling), profilerCalls.Calls.Last().Name);
            Assert.Equal("enabled", State(menuCalls, memory.Append(Resources.MenuItemStartProfiling).ToArray()));
            Assert.Equal("disabled", State(menuCalls, memory.Append(Resources.MenuItemStopProfiling).ToArray()));
            Assert.Equal("disabled", State(menuCalls, memory.Append(Resources.MenuItemSnapshot).ToArray()));
            // Stopping enables the performance menu again.
            Assert.Equal("enabled", State(menuCalls, performance));
        }
    }
}
