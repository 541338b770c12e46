using System;
using Xunit;
using ZenteRix.Plugins.Scatterplot.Scatterplot.BestFitLines;
using ZenteRix.Plugins.Scatterplot.Scatterplot.ColorBar;

namespace ZenteRix.Tests.P049
{
    public class BestFitLineResultSetTests
    {
        [Fact]
        public void FormulaOfAQuadraticReadsHighestPowerFirstWithSignsBetweenTerms()
        {
            // Coefficients c0..c2 of 3x² - 2x + 1.
            var resultSet = new BestFitLineResultSet(Guid.NewGuid(), Guid.NewGuid(), "Speed", "LatG",
                new[] { 1.0, -2.0, 3.0 }, 0.9, default(ColorDetails), false, 2, string.Empty, true);

            // More than one x term: the x parameter is named once in front and the terms use "x".
            Assert.Equal("x=Speed: LatG = 3x² - 2x + 1", resultSet.GetFormula());
        }

        [Fact]
        public void TermsThatRoundToZeroAreLeftOut()
        {
            // 0.004 rounds to zero at two decimal places; a straight line names the x parameter in its term.
            var resultSet = new BestFitLineResultSet(Guid.NewGuid(), Guid.NewGuid(), "Speed", "LatG",
                new[] { 0.004, 2.5 }, 0.9, default(ColorDetails), false, 2, "g", true);

            Assert.Equal("LatG = 2.5 Speed g", resultSet.GetFormula());
        }
    }
}
