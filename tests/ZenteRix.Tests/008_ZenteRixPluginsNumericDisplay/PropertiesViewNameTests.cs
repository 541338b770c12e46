using Xunit;
using Numeric = ZenteRix.Plugins.NumericDisplay.Properties.Resources;
using Summary = ZenteRix.Plugins.SummaryDisplay.Properties.Resources;

namespace ZenteRix.Tests.P008
{
    public class PropertiesViewNameTests
    {
        // The view registry keeps one properties view model a name: numeric and summary displays must not share one.
        [Fact]
        public void NumericAndSummaryDisplaysRegisterTheirPropertiesPanelsUnderTheirOwnNames()
        {
            Assert.NotEqual(Summary.DisplayPropertiesViewName, Numeric.DisplayPropertiesViewName);
            Assert.NotEqual(Summary.ParameterPropertiesViewName, Numeric.ParameterPropertiesViewName);
        }
    }
}
