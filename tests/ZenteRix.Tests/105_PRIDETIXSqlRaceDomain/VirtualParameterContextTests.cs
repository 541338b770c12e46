using PRIDETIX.SqlRace.Domain.VirtualParameters;
using Xunit;

namespace ZenteRix.Tests.P105
{
    public class VirtualParameterContextTests
    {
        private static VirtualParameterContext Create(string code, params string[] applicationGroups)
        {
            var finder = new TokenFinder();
            return new VirtualParameterContext(code, new SfdlTokenTransformer(applicationGroups), new BitwiseTokenTransformer(finder),
                new MathFunctionsTokenTransformer(finder), new RelationalTokenTransformer(finder));
        }

        [Fact]
        public void ChannelNameHoldingReturnKeepsItsName()
        {
            // The code starts with the keyword return, and the channel name also begins with
            // "return". The channel name has to come out whole.
            var context = Create("return $returnPressure * 2;");

            Assert.Equal(new[] { "returnPressure" }, context.SourceIdentifiers);
            Assert.Contains("return  dataValues[0] * 2;", context.FunctionText);
        }

        [Fact]
        public void SessionGroupIsAddedToEachWholeChannelName()
        {
            var context = Create("$vCar + $vCarMax", "Chassis");

            // Each whole name gets ":Chassis", so "$vCar" is not replaced inside "$vCarMax".
            // Indices follow SourceIdentifiers order, not source order: vCarMax is 0 and vCar is
            // 1.
            Assert.Equal(new[] { "vCarMax:Chassis", "vCar:Chassis" }, context.SourceIdentifiers);
            Assert.Contains("return dataValues[1] + dataValues[0];", context.FunctionText);
        }
    }
}
