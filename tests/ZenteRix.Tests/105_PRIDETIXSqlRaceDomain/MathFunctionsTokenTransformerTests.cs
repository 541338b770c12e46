using PRIDETIX.SqlRace.Domain.VirtualParameters;
using Xunit;

namespace ZenteRix.Tests.P105
{
    public class MathFunctionsTokenTransformerTests
    {
        [Fact]
        public void PowerWhoseTextEndsAnotherLeavesTheLongerOperandWhole()
        {
            var transformer = new MathFunctionsTokenTransformer(new TokenFinder());

            Assert.Equal("return SfdlProcessors.pow(2,3) + SfdlProcessors.pow(12,3);", transformer.Process("return 2^3 + 12^3;"));
        }

        [Fact]
        public void ChainedPowersAreAllExponentiation()
        {
            var transformer = new MathFunctionsTokenTransformer(new TokenFinder());

            Assert.Equal("return SfdlProcessors.pow($x,SfdlProcessors.pow(2,3));", transformer.Process("return $x^2^3;"));
        }
    }
}
