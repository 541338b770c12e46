using PRIDETIX.SqlRace.Domain.VirtualParameters;
using Xunit;

namespace ZenteRix.Tests.P105
{
    public class BitwiseTokenTransformerTests
    {
        [Fact]
        public void NotOfAChannelWhoseNamePrefixesAnotherLeavesTheLongerNameWhole()
        {
            var transformer = new BitwiseTokenTransformer(new TokenFinder());

            Assert.Equal("return ~Convert.ToUInt32($a) | ~Convert.ToUInt32($ab);", transformer.Process("return ~$a | ~$ab;"));
        }
    }
}
