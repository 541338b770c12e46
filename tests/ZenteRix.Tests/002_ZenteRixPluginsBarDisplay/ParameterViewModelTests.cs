using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Xunit;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Plugins.BarDisplay.ViewModels;

namespace ZenteRix.Tests.P002
{
    public class ParameterViewModelTests
    {
        /// <summary>Answers each interface member through a handler given the member name and arguments.</summary>
        public class Fake : DispatchProxy
        {
            private Func<string, object[], object> answer;

            public static T Create<T>(Func<string, object[], object> answer)
            {
                // DispatchProxy builds the Fake itself through its parameterless constructor, so
                // the handler can only be set after creation.
                T proxy = DispatchProxy.Create<T, Fake>();
                ((Fake)(object)proxy).answer = answer;
                return proxy;
            }

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                object value = answer(targetMethod.Name, args);
                // A null answer cannot be handed back for a value-type return, so the type's
                // default is returned instead, e.g. 0 or false.
                if (value != null || targetMethod.ReturnType == typeof(void) || !targetMethod.ReturnType.IsValueType)
                {
                    return value;
                }

                return Activator.CreateInstance(targetMethod.ReturnType);
            }
        }

        [Fact]
        public void TheBarIntervalAndTheLapStatisticsAreRoundedToTheParameterFormatAndNaNStatisticsAreIgnored()
        {
            string formatString = "%.1f";
            EventHandler<ParameterStatisticDataRequestCompleteEventArgs> statisticsHandler = null;
            // Capturing the handler the view model adds to StatisticDataRequestComplete lets
            // Complete raise that event as if a statistics request had finished.
            var parameter = Fake.Create<IParameterController>((name, args) => name switch
            {
                "get_FormatString" => formatString,
                "get_DisplayMinimum" => 0.0,
                "get_DisplayMaximum" => 10.0,
                "GetValue" => 3,
                "FormatValue" => ((double)args[0]).ToString("F1", CultureInfo.InvariantCulture),
                "add_StatisticDataRequestComplete" => statisticsHandler = (EventHandler<ParameterStatisticDataRequestCompleteEventArgs>)args[0],
                _ => null
            });

            var viewModel = new ParameterViewModel(parameter, false, true);

            // Three axis intervals over 0..10, shown with one decimal.
            Assert.Equal(3.3, viewModel.MajorInterval);

            // The statistics come from a second proxy that answers only Minimum and Maximum; the
            // other event argument is left null.
            void Complete(double minimum, double maximum) => statisticsHandler(parameter, new ParameterStatisticDataRequestCompleteEventArgs(
                Fake.Create<IParameterStatistics>((name, args) => name switch { "get_Minimum" => minimum, "get_Maximum" => maximum, _ => null }), null));

            Complete(1.26, 9.04);
            Assert.Equal(1.3, viewModel.LapMinimum);
            Assert.Equal(9.0, viewModel.LapMaximum);
            Assert.Equal("Min: 1.3  Max: 9.0", viewModel.StatisticsValue);

            // The maximum of 5.0 is valid, yet both lap values keep their earlier figures: a NaN
            // in the result drops the whole update.
            Complete(double.NaN, 5.0);
            Assert.Equal(1.3, viewModel.LapMinimum);
            Assert.Equal(9.0, viewModel.LapMaximum);

            // A hexadecimal format takes the raw values.
            formatString = "%x";
            // The lambda reads formatString on every call, so the new format applies without
            // building a new parameter.
            Complete(1.26, 9.04);
            Assert.Equal(1.26, viewModel.LapMinimum);
            // The interval read 3.3 before and is now the unrounded 10/3, so the view model reads
            // the format again rather than keeping it from construction.
            Assert.Equal(10.0 / 3, viewModel.MajorInterval);
        }
    }
}
