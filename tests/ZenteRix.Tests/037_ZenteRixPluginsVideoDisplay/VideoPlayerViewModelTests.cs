using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reflection;
using Xunit;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Plugins.VideoDisplay.Helpers;
using ZenteRix.Plugins.VideoDisplay.Interfaces;
using ZenteRix.Plugins.VideoDisplay.Model;
using ZenteRix.Plugins.VideoDisplay.ViewModel;

namespace ZenteRix.Tests.P037
{
    public class VideoPlayerViewModelTests
    {
        /// <summary>
        /// Answers property reads from Values (schedulers from Scheduler), records property writes in Values.
        /// </summary>
        public class Fake : DispatchProxy
        {
            public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

            public IScheduler Scheduler { get; set; } = ImmediateScheduler.Instance;

            public static (T Proxy, Fake Fake) Create<T>()
            {
                var proxy = DispatchProxy.Create<T, Fake>();
                return (proxy, (Fake)(object)proxy);
            }

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                var name = targetMethod.Name;
                if (name.StartsWith("set_", StringComparison.Ordinal))
                {
                    Values[name.Substring(4)] = args[0];
                    return null;
                }

                if (name.StartsWith("get_", StringComparison.Ordinal) && Values.TryGetValue(name.Substring(4), out var value))
                {
                    return value;
                }

                if (targetMethod.ReturnType == typeof(IScheduler))
                {
                    return Scheduler;
                }

                return targetMethod.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void)
                    ? Activator.CreateInstance(targetMethod.ReturnType)
                    : null;
            }
        }

        [Fact]
        public void ALockedPlayerSeeksToTheSessionCursorLessTheVideoOffset()
        {
            var clock = new HistoricalScheduler();
            var (schedulers, schedulersFake) = Fake.Create<ISchedulerProvider>();
            schedulersFake.Scheduler = clock;
            var (player, playerFake) = Fake.Create<IMediaPlayer>();
            playerFake.Values[nameof(IMediaPlayer.Duration)] = 60_000L;
            var (session, sessionFake) = Fake.Create<ICompositeSessionController>();
            sessionFake.Values[nameof(ICompositeSessionController.StartTime)] = 1_000_000_000L;
            sessionFake.Values[nameof(ICompositeSessionController.Point)] = 4_000_000_000L;

            // The dialog, session and context menu services (whose members name WPF types) are not used on this path.
            var viewModel = new VideoPlayerViewModel(Fake.Create<IDispatcherSchedulerProvider>().Proxy, null, null,
                Fake.Create<ISignalBus>().Proxy, Fake.Create<ILogger>().Proxy, Fake.Create<IFileSystemProvider>().Proxy, schedulers, null,
                new List<IContextMenuItemViewModel>(), new VideoPlayerSetting());
            viewModel.VideoPlayer = player;
            viewModel.VideoOffset = 500;

            viewModel.DataPointChanged(session);
            clock.AdvanceBy(TimeSpan.FromSeconds(1));
            Assert.False(playerFake.Values.ContainsKey(nameof(IMediaPlayer.PositionTime)));

            viewModel.LockMode = LockMode.Locked;
            viewModel.DataPointChanged(session);
            clock.AdvanceBy(TimeSpan.FromSeconds(1));

            // 3 s after the session start, less the 500 ms offset.
            Assert.Equal(2_500L, playerFake.Values[nameof(IMediaPlayer.PositionTime)]);
            Assert.Equal(2_500L, viewModel.TimelineValue);
        }
    }
}
