using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Xunit;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;
using ZenteRix.Client.Platform;
using ZenteRix.Client.Presentation.Data.Parameters;
using ZenteRix.Client.Presentation.Model;

namespace ZenteRix.Tests.ClientPresentation
{
    /// <summary>
    /// A display's parameter set provider, resolved as displays resolve it (its set not given, as the display base
    /// leaves it), reads a parameter of a SQLite session written
    /// through SQL Race and loaded into a set through the host's session services: the current value at a time (in the
    /// parameter's format), the samples of a range, the statistics of a range.
    /// </summary>
    public sealed class ParameterSetProviderTests : IDisposable
    {
        /// <summary>
        /// Times are in nanoseconds: Start is 1 s and Interval is 10 ms. Sample n has value 10 * n
        /// at Start + n * Interval, for n from 0 to 9.
        /// </summary>
        private const long Start = 1_000_000_000L;
        private const long Interval = 10_000_000L;
        private readonly IContainer container = BuildContainer();
        private readonly ICompositeSessionContainerController set;
        private readonly IParameterSetProvider provider;
        private readonly IParameterSetController parameterSet;

        public ParameterSetProviderTests()
        {
            // A fresh composite session container per test instance, loaded before the provider is
            // resolved.
            set = LoadSessionFile(container, container.Resolve<ISessionService>().AddCompositeSessionContainer());
            provider = container.Resolve<IParameterSetProvider>();
            parameterSet = provider.AddParameterSet(set.Parameters.Single(p => p.Identifier == "vCar:Chassis"));
        }

        public void Dispose()
        {
            container.Dispose();
        }

        [Fact]
        public void ParameterControllerReadsTheValueAtATimeOfTheLoadedSession()
        {
            var parameterController = parameterSet.Primary;

            Assert.True(parameterController.IsAvailable);
            // Start + 3.5 intervals lies between samples 3 (30) and 4 (40). Previous must give 30
            // and Next must give 40.
            Assert.True(parameterController.TryGetSampleDataValue(SampleDirection.Previous, Start + 3 * Interval + Interval / 2, false, out var value));
            Assert.Equal(30.0, value);
            // The parameter's format gives one decimal place.
            Assert.Equal("30.0", parameterController.FormatValue(value));
            Assert.True(parameterController.TryGetSampleDataValue(SampleDirection.Next, Start + 3 * Interval + Interval / 2, false, out value));
            Assert.Equal(40.0, value);
            // Nothing precedes the first sample, so a time before Start has no previous value.
            Assert.False(parameterController.TryGetSampleDataValue(SampleDirection.Previous, Start - Interval, false, out _));
        }

        [Fact]
        public void SessionLoadedIntoTheSetLaterGetsAParameterControllerOfItsOwn()
        {
            // Loading the same file again adds a second composite session to the same set. Keys
            // are compared sorted by string because no order is promised.
            LoadSessionFile(container, set);

            Assert.Same(set, provider.CompositeSessionContainerController);
            Assert.Equal(2, parameterSet.ParameterControllers.Count);
            Assert.Equal(set.CompositeSessions.Select(s => s.Key).OrderBy(k => k.ToString()),
                parameterSet.ParameterControllers.Select(p => p.CompositeSessionKey).OrderBy(k => k.ToString()));
            Assert.All(parameterSet.ParameterControllers, p => Assert.True(p.TryGetSampleDataValue(SampleDirection.Previous, Start, false, out _)));
        }

        [Fact]
        public void SampleDataRefreshOfTheSetReadsTheRangeAndCompletesWithTheRequestKey()
        {
            var completed = new TaskCompletionSource<object>();
            // Completes with the error if there is one, otherwise the user state. A failure then
            // shows as a mismatch in the assertion rather than as a hang.
            parameterSet.RefreshSampleDataCompleted += (s, e) => completed.SetResult(e.Error ?? e.UserState);
            parameterSet.Start = Start + 2 * Interval;
            parameterSet.End = Start + 4 * Interval;

            parameterSet.RefreshSampleDataAsync(default, false, DataRequestFlags.NoCache, "key");

            // If the wait times out, null is compared, so the test fails after 30 s instead of
            // blocking.
            Assert.Equal("key", completed.Task.Wait(TimeSpan.FromSeconds(30)) ? completed.Task.Result : null);
            var result = parameterSet.Primary.GetSampleDataResultLocked();
            try
            {
                // The range from Start + 2 intervals to Start + 4 intervals is inclusive at both
                // ends: 20, 30, 40.
                Assert.Equal(new[] { 20.0, 30.0, 40.0 }, result.Result.Data);
                Assert.Equal(Start + 2 * Interval, result.Result.Timestamps[0]);
            }
            finally
            {
                // Unlocked in finally so a failed assertion does not leave the result locked.
                result.Unlock();
            }
        }

        [Fact]
        public void StatisticsOfARangeAreReadWhenTheRangeIsSet()
        {
            var completed = new TaskCompletionSource<IParameterStatistics>();
            parameterSet.Primary.StatisticDataRequestComplete += (s, e) => completed.SetResult(e.Statistics);

            // Setting the range starts the request. No other call is made.
            parameterSet.Primary.StatisticsRequestLapRange = new DataRange(Start, Start + 9 * Interval);

            Assert.True(completed.Task.Wait(TimeSpan.FromSeconds(30)));
            var statistics = completed.Task.Result;
            Assert.Equal(0.0, statistics.Minimum);
            Assert.Equal(90.0, statistics.Maximum);
            Assert.Equal(Start + 9 * Interval, statistics.MaximumTime);
            Assert.Equal(0.0, statistics.Start);
            // Slope over the full range: 90 over 0.09 s is 1000 per second, checked to 6 places.
            Assert.Equal(1000.0, statistics.Slope, 6);
        }

        /// <summary>
        /// The session service takes a clipboard; nothing is copied here.
        /// </summary>
        private sealed class NoClipboard : IClipboardService
        {
            public void CopyToClipboard(string text)
            {
                // Any copy attempt fails the test loudly instead of passing silently.
                throw new InvalidOperationException("Nothing is copied in these tests.");
            }

            public IEnumerable<T> GetItemsOfType<T>() => Enumerable.Empty<T>();
        }

        [Fact]
        public void LinkedDataRefreshHandsTheDisplaySetTheSampleCountOverTheRange()
        {
            var displaySetId = Guid.NewGuid();
            var displaySet = new DisplaySetResult();
            var completed = new TaskCompletionSource<object>();
            provider.RefreshLinkedParameterDataCompleted += (s, e) => completed.SetResult(e.Error ?? e.UserState);
            provider.LinkParameter(displaySetId, parameterSet.Primary, 0);

            var taskId = Guid.NewGuid();
            // Five samples over Start to Start + 8 intervals (nine samples) give every second one:
            // 0, 20, 40, 60, 80. They are spaced 2 intervals apart, so the second timestamp is
            // Start + 2 * Interval.
            provider.RefreshLinkedParameterDataAsync(new DataRange(Start, Start + 8 * Interval), new Dictionary<Guid, int> { [displaySetId] = 5 },
                new Dictionary<Guid, IBatchSampleDataResultContainer> { [displaySetId] = displaySet }, set.Key, false, taskId);

            Assert.Equal(taskId, completed.Task.Wait(TimeSpan.FromSeconds(30)) ? completed.Task.Result : null);
            Assert.Same(parameterSet.Primary, displaySet.Result.Parameters.Single());
            var data = displaySet.Result.Results.Single().Result;
            Assert.Equal(new[] { 0.0, 20.0, 40.0, 60.0, 80.0 }, data.Data);
            Assert.Equal(Start + 2 * Interval, data.Timestamp[1]);
        }

        /// <summary>
        /// A display set's result container: it keeps the batch handed to it.
        /// </summary>
        private sealed class DisplaySetResult : IBatchSampleDataResultContainer
        {
            public IBatchSampleDataResult Result { get; private set; }

            public IBatchSampleDataResult GetDataResultLocked() => Result;

            public void SetDataResult(IBatchSampleDataResult result) => Result = result;
        }

        internal static IContainer BuildContainer()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule(new ClientPlatformModule());
            // The signal bus is shared by everything in the container. A new logger is made on
            // every resolve.
            builder.RegisterType<SignalBus>().As<ISignalBus>().SingleInstance();
            builder.Register(c => new Logger(nameof(ParameterSetProviderTests))).As<ILogger>();
            builder.RegisterType<NoClipboard>().As<IClipboardService>();
            // As ClientPresentationModule registers them (the module itself also names WPF types).
            builder.RegisterType<ParameterSetProvider>().As<IParameterSetProvider>().InstancePerDependency();
            builder.RegisterType<ParameterControllerFactory>().As<IParameterControllerFactory>().SingleInstance();
            builder.RegisterType<ModelController>().As<IModelController>().SingleInstance();
            return builder.Build();
        }

        /// <summary>
        /// Writes a session file (vCar: 0, 10, ... 90 every 10 ms from 1 s) and loads it into the set through the data
        /// source, load request and session service.
        /// </summary>
        internal static ICompositeSessionContainerController LoadSessionFile(IContainer container, ICompositeSessionContainerController set) =>
            ClientPlatform.SessionLoadingTests.LoadSessionFile(container, set);
    }
}
