using System.Collections.Generic;
using ZenteRixSessionApi;
using Xunit;

namespace ZenteRix.Tests.P021
{
    public class VirtualParameterTests
    {
        [Fact]
        public void ParametersEqualWithinTheOffsetToleranceAreFoundInAHashSet()
        {
            var first = Create(0.1);
            var second = Create(0.1005);

            Assert.Equal(first, second);
            Assert.Contains(second, new HashSet<VirtualParameter> { first });
        }

        private static VirtualParameter Create(double offset)
        {
            return new VirtualParameter("vSum:Virtual", "vSum", "", "%5.2f", "$vCar + 1", "1to1", new List<string>(),
                new Range(0, 400), new Range(0, 350), offset);
        }
    }
}
