using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Infrastructure.Publish;
using PRIDETIX.SqlRace.Domain.VirtualParameters;
using PRIDETIX.SqlRace.Enumerators;
using SELNEVO.Core;
using Xunit;

namespace ZenteRix.Tests.P105
{
    public class SourceSampleArrayBuilderTests
    {
        private const long Start = 1_000_000_000L;
        private const long Interval = 10_000_000L;

        /// <summary>
        /// vCar with ten samples 10 ms apart from Start; a backward read gives those at or before
        /// its start time, latest first.
        /// </summary>
        private sealed class TenSamplesPda : ParameterDataAccess
        {
            public TenSamplesPda()
                : base(new Parameter("vCar:Chassis", "vCar", "car speed", 400, 0, 400, 0, 0, 0xFFFF, 0, "speedConversion", new List<string>(), 1u, "Chassis"),
                    null, null, null, null, null)
            {
            }

            internal override ParameterValues GetSamples(int numberOfSamples, long startTime, StepDirection stepDirection, ParameterValuesTemplate template = null)
            {
                var timestamps = Enumerable.Range(0, 10).Select(i => Start + i * Interval).Where(t => t <= startTime).Reverse().Take(numberOfSamples).ToArray();
                for (var i = 0; i < timestamps.Length; i++)
                {
                    template.Timestamp[i] = timestamps[i];
                    template.Data[i] = (timestamps[i] - Start) / Interval;
                    template.DataStatus[i] = DataStatusType.Sample;
                }

                return new ParameterValues { SampleCount = timestamps.Length };
            }
        }

        // A backward read with no sample count reads once from the end time instead of rereading it for ever.
        [Fact]
        public void ABackwardReadWithNoCountEnds()
        {
            Core.Initialize();
            var builder = new SourceSampleArrayBuilder(new SampleArrayFactory(ServiceLocator.GetInstance<IParameterValueObjectPool>()));

            var read = Task.Run(() => builder.GetSourceSampleArrays(new[] { new TenSamplesPda() }, Start, Start + 20 * Interval,
                StepDirection.Backward, false, RequestType.Samples, 0));

            Assert.True(read.Wait(TimeSpan.FromSeconds(5)), "The backward read did not end.");
            var samples = Assert.Single(read.Result).Value;
            Assert.Equal(Enumerable.Range(0, 10).Select(i => Start + (9 - i) * Interval), Enumerable.Range(0, (int)samples.Count).Select(i => samples[i].Timestamp));
        }
    }
}
