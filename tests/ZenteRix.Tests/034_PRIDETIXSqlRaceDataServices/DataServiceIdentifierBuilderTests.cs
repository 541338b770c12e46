using System.Collections.Generic;
using PRIDETIX.SqlRace.DataServices;
using PRIDETIX.SqlRace.DataServices.Interfaces;
using Xunit;

namespace ZenteRix.Tests.P034
{
    public class DataServiceIdentifierBuilderTests
    {
        private sealed class LowPassFilter : ITransformMetadata
        {
            public List<ArgumentDefinition> TransformArguments { get; } = new List<ArgumentDefinition>
            {
                new ArgumentDefinition("Frequency", "Cut-off frequency", "Hz"),
                new ArgumentDefinition("Order", "Filter order", ""),
            };
            public string Description => "Low pass filter";
            public string Name => "LowPassFilter";
            public string Suffix => "_lp";
            public bool RecomputeAllOnNewData => true;
        }

        [Fact]
        public void TransformIdentifierIsBuiltInDefinitionOrderWithInvariantValues()
        {
            string identifier = DataServiceIdentifierBuilder.ConstructParameterIdentifier("Speed", new LowPassFilter(), new[] { 1.5, 2.0 });

            Assert.Equal("Speed:Transform=LowPassFilter:Frequency=1.5,Order=2,", identifier);
        }

        [Fact]
        public void TransformIdentifierIsReadBackToSourceNameAndArguments()
        {
            string source = DataServiceIdentifierBuilder.DeconstructTransformParameterIdentifier(
                "Speed:Transform=LowPassFilter:Frequency=1.5,Order=2,", out string transform, out double[] args);

            Assert.Equal("Speed", source);
            Assert.Equal("LowPassFilter", transform);
            Assert.Equal(new[] { 1.5, 2.0 }, args);
            Assert.Null(DataServiceIdentifierBuilder.DeconstructModelParameterIdentifier("Speed:Transform=LowPassFilter:", out string model, out _));
            Assert.Null(model);
        }
    }
}
