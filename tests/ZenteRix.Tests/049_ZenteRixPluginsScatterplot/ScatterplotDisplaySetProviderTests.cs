using Xunit;
using ZenteRix.Plugins.Scatterplot.Scatterplot;

namespace ZenteRix.Tests.P049
{
    public class ScatterplotDisplaySetProviderTests
    {
        [Fact]
        public void PositionSavedWithNoSessionAvailableMapsToTheFirstSetWhenThreeSessionsArrive()
        {
            // A parameter set added while none of its sessions was available stores a session count of 0.
            Assert.Equal(0, ScatterplotDisplaySetProvider.SetIndexForIncreasedSessionCount(3, 0, 4));
        }
    }
}
