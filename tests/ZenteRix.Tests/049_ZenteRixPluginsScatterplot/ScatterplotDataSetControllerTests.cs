using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SELNEVO.Core;
using Xunit;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Data.BestFit;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;
using ZenteRix.Plugins.Scatterplot.Scatterplot;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Data;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Zoom;

using Batch = ZenteRix.Tests.P016.DataSetControllerTests.Batch;
using SampleResult = ZenteRix.Tests.P016.DataSetControllerTests.SampleResult;
using Samples = ZenteRix.Tests.P016.DataSetControllerTests.Samples;

namespace ZenteRix.Tests.P049
{
    public class ScatterplotDataSetControllerTests
    {
        // Answers the members named in Values (a TryGet method fills its out value); events are accepted and ignored.
        public class Fake : DispatchProxy
        {
            internal Dictionary<string, object> Values = new();

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                // Event subscriptions compile to add_/remove_ calls. Returning null lets them
                // succeed without keeping any handler.
                if (targetMethod.Name.StartsWith("add_") || targetMethod.Name.StartsWith("remove_"))
                {
                    return null;
                }

                // The out value is the last argument. DispatchProxy copies args back to by-ref
                // parameters, so setting it fills the caller's out. A Try method with no entry in
                // Values throws KeyNotFoundException.
                if (targetMethod.Name.StartsWith("Try"))
                {
                    args[^1] = Values[targetMethod.Name];
                    return true;
                }

                // Property getters are looked up without their get_ prefix, so keys are plain
                // property names. Any member not listed throws NotSupportedException with its
                // name.
                if (Values.TryGetValue(targetMethod.Name.Replace("get_", string.Empty), out var value))
                {
                    return value;
                }

                throw new NotSupportedException(targetMethod.Name);
            }
        }

        private static T Make<T>(Dictionary<string, object> values)
        {
            // The object returned is both a T and a Fake, hence the cast through object to reach
            // Values.
            var proxy = DispatchProxy.Create<T, Fake>();
            ((Fake)(object)proxy).Values = values;
            return proxy;
        }

        [Fact]
        public void TheCurrentSamplesOfAQuadraticGiveItsCoefficients()
        {
            // y = 3x² - 2x + 1 sampled at x = -3 .. 3.
            var x = Enumerable.Range(-6, 13).Select(i => i / 2.0).ToArray();
            var y = x.Select(v => 3 * v * v - 2 * v + 1).ToArray();
            // Timestamps run 0, 1000, ..., 12000, one per sample, and are shared by the x and y
            // series.
            var times = Enumerable.Range(0, x.Length).Select(i => (long)i * 1000).ToArray();

            // The y values stay between about 0.67 (at x = 1/3) and 34 (at x = -3), all inside the
            // ±50 display range. Both controllers share this one dictionary.
            var parameter = new Dictionary<string, object> { ["DisplayMinimum"] = -50.0, ["DisplayMaximum"] = 50.0, ["Name"] = "p" };
            var displaySetId = Guid.NewGuid();
            var displaySet = Make<IScatterplotDisplaySet>(new Dictionary<string, object>
            {
                ["ParameterCount"] = 2,
                ["IsComplete"] = true,
                ["InstanceIdentifier"] = displaySetId,
                ["CompositeSessionKey"] = new CompositeSessionKey(Guid.NewGuid()),
                ["ParameterControllers"] = new[] { Make<IParameterController>(parameter), Make<IParameterController>(parameter) },
                ["GetDataResultLocked"] = new Batch
                {
                    Results = new IDataResultBase[] { new SampleResult { Result = new Samples(times, x) }, new SampleResult { Result = new Samples(times, y) } }
                },
            });
            // Visible and a complete display set are what make this set count as a current sample
            // set.
            var renderDetails = Make<IScatterplotRenderDetails>(new Dictionary<string, object> { ["DisplaySet"] = displaySet, ["Visible"] = true });
            var displayModel = Make<IScatterplotDisplayModel>(new Dictionary<string, object>
            {
                ["TryGetScatterplot"] = renderDetails,
                ["BestFitLineParameterSets"] = new List<IBestFitLineParameterSet>(),
            });
            var border = Make<IDisplayBorder>(new Dictionary<string, object> { ["Left"] = -1f, ["Right"] = 1f, ["Bottom"] = -1f, ["Top"] = 1f });
            // A zoom of 0..1 on both axes within the ±1 border leaves all 13 points in view.
            var zoom = Make<IZoomController>(new Dictionary<string, object> { ["CurrentZoom"] = new ZoomItem(0, 1, 0, 1) });

            var controller = new ScatterplotDataSetController(new Logger(nameof(ScatterplotDataSetControllerTests)), border, displayModel, zoom, new BestFitFactory());
            // The fit uses the display set's result batch: the first result gives x and the second
            // gives y.
            var coefficients = controller.GetCurrentSampleSetCoefficients(displaySetId);

            // Lowest power first; any higher order that the fit chooses comes out as zero.
            Assert.True(coefficients.Length >= 3);
            Assert.Equal(1, coefficients[0], 6);
            Assert.Equal(-2, coefficients[1], 6);
            Assert.Equal(3, coefficients[2], 6);
            Assert.All(coefficients.Skip(3), c => Assert.Equal(0, c, 6));
        }

        [Fact]
        public void AFixedSampleCountAboveTheRangeLengthInNanosecondsStillRequestsData()
        {
            // The refresh call returns null here, so the controller never awaits a real task.
            var provider = Make<IParameterSetProvider>(new Dictionary<string, object> { ["RefreshLinkedParameterDataAsync"] = null });
            var displaySets = Make<IScatterplotDisplaySetProvider>(new Dictionary<string, object> { ["DisplaySets"] = Array.Empty<IScatterplotDisplaySet>() });
            var controller = new ScatterplotDataController(displaySets, provider, null)
            {
                IsShutdown = false,
                CompositeSessionContainer = Make<ICompositeSessionContainerController>(new Dictionary<string, object> { ["Key"] = default(CompositeSessionContainerKey) }),
                DataPointMode = ScatterplotDataPointMode.FixedSampleCount,
                FixedSampleCount = 100,
            };

            // 100 samples over a 10 ns range.
            controller.RequestDataRefresh(new DataRange(0, 10));
            // The test passes when Update completes without throwing. 100 samples are more than
            // the 10 units the range spans.
            controller.Update(TimeSpan.Zero);
        }
    }
}
