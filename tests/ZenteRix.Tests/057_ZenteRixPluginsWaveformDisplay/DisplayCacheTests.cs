using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Autofac;
using Xunit;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Client.Platform.AxisMapping;
using ZenteRix.Client.Platform.Data;
using ZenteRix.Plugins.WaveformDisplay.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.EventVisibility;
using ZenteRix.Plugins.WaveformDisplay.Models.ParameterPropertyCache;
using ZenteRix.Plugins.WaveformDisplay.Models.XAxis;
using ZenteRix.Tests.ClientPresentation;
using Cache = ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.DisplayCache;

namespace ZenteRix.Tests.P057
{
    /// <summary>
    /// 057's display cache over the program's parameter set of a loaded session (vCar: 0, 10, ... 90 every 10 ms from
    /// 1 s): the timebase validated for ten columns gives the request, the set reads one value a column for it, and the
    /// cache takes the result and answers the value at the cursor; a result at another interval is not cached.
    /// </summary>
    public class DisplayCacheTests
    {
        private const long Start = 1_000_000_000L;
        private const long Interval = 10_000_000L;

        [Fact]
        public void ValuesRequestedAtTheDisplayIntervalAreCachedAndGiveTheValueAtTheCursor()
        {
            using var container = ParameterSetProviderTests.BuildContainer();
            var sessionService = container.Resolve<ISessionService>();
            var set = ParameterSetProviderTests.LoadSessionFile(container, sessionService.AddCompositeSessionContainer());
            var parameterSet = container.Resolve<IParameterSetProvider>().AddParameterSet(set.Parameters.Single(p => p.Identifier == "vCar:Chassis"));
            var logger = container.Resolve<ILogger>();
            var xAxis = new GenericXAxisAssistant(new TimeXAxisMappingInstance(set));
            var validator = new TimebaseValidator(xAxis, new CircuitStripeDataProvider(xAxis), logger);
            var cache = new Cache(logger, new AutoFitHelper(), xAxis, validator, new EventRetrievalAndVisibility(), new ParameterPropertyCache(sessionService));

            validator.ValidateTimebase(set, set.PrimaryCompositeSession, cache, false, 50, false, Start, Start + 10 * Interval, 10, true, false, 0, 0);
            var controller = parameterSet.Primary;
            Assert.True(Read(parameterSet, validator.RequestData.StartTime, validator.RequestData.EndTime, validator.RequestData.SampleCount, validator.RequestData.SampleInterval));
            Assert.True(Store(cache, controller));

            var value = cache.GetValueAtXAxisNanoValueForParameter(Start + 3 * Interval + Interval / 2, controller.InstanceIdentifier, SampleMode.Auto, false);
            Assert.Equal(30.0, value.Value);
            Assert.True(Cache.IsGoodData(value.Status));
            Assert.Null(cache.GetValueAtXAxisNanoValueForParameter(Start - Interval, controller.InstanceIdentifier, SampleMode.Auto, false).Value);

            Assert.True(Read(parameterSet, Start, Start + 10 * Interval, 5, 2 * Interval));
            Assert.False(Store(cache, controller));
        }

        [Fact]
        public void DifferenceCachedAtAnotherIntervalIsDrawnAsTheDifferenceFromThePrimary()
        {
            // Distance compare: both sessions cached every 5 ms from 1 s, shown every 10 ms. The variant reads 100 more
            // than the primary at each cached sample, so each of the five shown values is a difference of 100.
            var primary = new ParameterBoxedDataForCache { ValidDataLength = 10, DataResultSampleIntervalNanoValue = Interval / 2 };
            var variant = new ParameterBoxedDataForCache { ValidDataLength = 10, DataResultSampleIntervalNanoValue = Interval / 2 };
            for (var i = 0; i < 10; i++)
            {
                primary.DataResultScaledMaxs[i] = primary.DataResultScaledMins[i] = i;
                variant.DataResultScaledMaxs[i] = variant.DataResultScaledMins[i] = i + 100;
            }

            var display = new DisplayedAxisAndParameterData { XAxisStartNanoValue = Start, XAxisNanoInterval = Interval };
            var slot = new ParameterBoxedDataForDisplay();
            var offset = Activator.CreateInstance(typeof(Cache).GetNestedType("Offset", BindingFlags.NonPublic), 0, 0, Start);
            typeof(Cache).GetMethod("PopulateDisplayInterpolated", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(new Cache(null, null, null, null, null, null), new[] { variant, offset, slot, 5, display, true, primary });

            Assert.Equal(5, slot.SampleCount);
            Assert.Equal(Enumerable.Repeat(100.0, 5), slot.BoxedScaledMaxs.Take(5));
            Assert.Equal(Enumerable.Repeat(100.0, 5), slot.BoxedScaledMins.Take(5));
        }

        private static bool Read(IParameterSetController parameterSet, long start, long end, int sampleCount, double interval)
        {
            var completed = new TaskCompletionSource<Exception>();
            System.ComponentModel.AsyncCompletedEventHandler handler = (s, e) => completed.TrySetResult(e.Error);
            parameterSet.Start = start;
            parameterSet.End = end;
            parameterSet.SampleCount = sampleCount;
            parameterSet.AxisInterval = interval;
            parameterSet.RefreshCompleted += handler;
            parameterSet.RefreshAsync(default, false, DataRequestFlags.None, null);
            var done = completed.Task.Wait(TimeSpan.FromSeconds(30)) && completed.Task.Result == null;
            parameterSet.RefreshCompleted -= handler;
            return done;
        }

        private static bool Store(Cache cache, IParameterController controller)
        {
            var result = controller.GetDataResultLocked();
            try
            {
                Assert.Same(controller, result.Request.ParameterInstance);
                return cache.UpdateCacheWithParameterData(controller.InstanceIdentifier, controller.CompositeSessionKey, result, null, false, null, false, true, false, 0);
            }
            finally
            {
                result.Unlock();
            }
        }
    }
}
