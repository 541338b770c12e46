using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reflection;
using SciChart.Charting.Model.DataSeries.Heatmap2DArrayDataSeries;
using SELNEVO.Core;
using Xunit;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Presentation;
using ZenteRix.Plugins.DisplaySetHelper.Data;
using ZenteRix.Plugins.DisplaySetHelper.DisplaySets;
using ZenteRix.Plugins.LoadmapDisplay.Loadmap;

using Batch = ZenteRix.Tests.P016.DataSetControllerTests.Batch;
using SampleResult = ZenteRix.Tests.P016.DataSetControllerTests.SampleResult;
using Samples = ZenteRix.Tests.P016.DataSetControllerTests.Samples;

namespace ZenteRix.Tests.P092
{
    /// <summary>
    /// Drives a real LoadmapScene with proxy parameters and a scheduler that drops work, then
    /// checks the heatmap cells through the colour-bar limits.
    /// </summary>
    public class LoadmapSceneTests
    {
        // A parameter shown from 0 to 100; the scene reads its limits, the display set its session.
        public class LimitedParameter : DispatchProxy
        {
            /// <summary>
            /// Assigned after DispatchProxy.Create, since the proxy is built through a
            /// parameterless constructor; both parameters get the same key.
            /// </summary>
            internal CompositeSessionKey Key;
            /// <summary>
            /// One identifier per proxy, so the two parameters stay distinct in the display set.
            /// </summary>
            internal readonly Guid Id = Guid.NewGuid();

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                switch (targetMethod.Name)
                {
                    case "get_CompositeSessionKey": return Key;
                    case "get_IsAvailable": return true;
                    case "get_InstanceIdentifier": return Id;
                    case "get_Identifier": return "p";
                    case "get_DisplayMinimum": return 0.0;
                    case "get_DisplayMaximum": return 100.0;
                }

                // Event subscriptions are accepted and ignored; null is the return for these void
                // accessors.
                if (targetMethod.Name.StartsWith("add_") || targetMethod.Name.StartsWith("remove_"))
                {
                    return null;
                }

                // Any other member fails loudly, naming the member the scene started to read.
                throw new NotSupportedException(targetMethod.Name);
            }
        }

        // Axis titles are set on the dispatcher: there is none here, so that work is dropped.
        public class NoDispatcher : DispatchProxy
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                if (targetMethod.Name == "get_Dispatcher")
                {
                    // Every scheduling call returns Disposable.Empty without running the action,
                    // so dispatcher work never happens and callers can still dispose the result.
                    return new NoScheduler();
                }

                throw new NotSupportedException(targetMethod.Name);
            }
        }

        private sealed class NoScheduler : IScheduler
        {
            public DateTimeOffset Now => DateTimeOffset.Now;
            public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action) => Disposable.Empty;
            public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action) => Disposable.Empty;
            public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action) => Disposable.Empty;
        }

        [Fact]
        public void EachCellHoldsThePercentageOfTheSpanSpentInItsBandPair()
        {
            var logger = new Logger(nameof(LoadmapSceneTests));
            // Two buckets per axis split the 0-100 display range at 50.
            var scene = new LoadmapScene(logger, DispatchProxy.Create<IDispatcherSchedulerProvider, NoDispatcher>(), new DataSetControllerFactory(logger))
            {
                XBucketCount = 2,
                YBucketCount = 2
            };

            var key = new CompositeSessionKey(Guid.NewGuid());
            var displaySet = new DisplaySet(logger, null, null);
            foreach (var _ in new[] { 0, 1 })
            {
                // Both parameters share the session key and limits; they are added in the same
                // order as the results below.
                var parameter = DispatchProxy.Create<IParameterController, LimitedParameter>();
                ((LimitedParameter)(object)parameter).Key = key;
                displaySet.AddParameter(parameter);
            }

            // One sample a second over 4 s; x and y in the lower (0-50) or upper (50-100) band.
            var seconds = new long[] { 0, 1_000_000_000, 2_000_000_000, 3_000_000_000, 4_000_000_000 };
            displaySet.SetDataResult(new Batch
            {
                Results = new IDataResultBase[]
                {
                    new SampleResult { Result = new Samples(seconds, new[] { 10.0, 10, 60, 60, 60 }) },
                    new SampleResult { Result = new Samples(seconds, new[] { 10.0, 60, 60, 60, 10 }) },
                }
            });

            scene.AddLoadmapDisplaySet(displaySet);
            // The result must reach the scene before Update, and ChartData and the colour-bar
            // limits are read only after Update.
            scene.UpdateDisplaySetDataResult(displaySet.InstanceIdentifier);
            scene.Update(TimeSpan.Zero);

            // Cells [y, x]: (lo, lo) 1 s, (hi, lo) 1 s, (hi, hi) 2 s, (lo, hi) 1 s - each sample counts the gap to the
            // next one, the last sample the gap before it - over the 4 s span: 25, 25, 50 and 25 %. The colour bar spans them.
            Assert.IsType<UniformHeatmapDataSeries<double, double, double>>(scene.ChartData);
            // The cells sum to 125 %, not 100 %, because the last sample repeats the gap before
            // it; every cell is filled, so the minimum is 25, not 0.
            Assert.Equal(25, scene.ColorBarMinimum);
            Assert.Equal(50, scene.ColorBarMaximum);
        }
    }
}
