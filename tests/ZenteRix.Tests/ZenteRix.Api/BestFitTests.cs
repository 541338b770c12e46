using System;
using Xunit;
using ZenteRix.Api.Data.BestFit;

namespace ZenteRix.Tests.ZenteRixApi
{
    public sealed class BestFitTests
    {
        [Fact]
        public void FitOfAKnownQuadraticGivesItsCoefficientsLowestPowerFirst()
        {
            var bestFit = new BestFitFactory().Create();
            // Eleven exact points of y = 2 - 3x + 0.5x². For example, x = 2 gives 2 - 6 + 2 = -2.
            for (var x = -5; x <= 5; x++)
            {
                bestFit.AddSample(x, 2 - 3 * x + 0.5 * x * x);
            }

            var result = bestFit.Compute();

            // With no order given the result is quadratic, constant term first. The data are
            // exact, so r is 1.
            Assert.Equal(3, result.Coefficients.Length);
            Assert.Equal(2, result.Coefficients[0], 6);
            Assert.Equal(-3, result.Coefficients[1], 6);
            Assert.Equal(0.5, result.Coefficients[2], 6);
            Assert.Equal(1, result.CorrelationCoefficient, 6);
        }

        [Fact]
        public void FitOfAGivenOrderKeepsThatOrder()
        {
            var bestFit = new BestFitFactory().Create();
            for (var x = -5; x <= 5; x++)
            {
                bestFit.AddSample(x, 2 - 3 * x + 0.5 * x * x);
            }

            // The x values are symmetric about 0, so x² is uncorrelated with x and the fitted line
            // keeps slope -3. Its intercept is 2 + 0.5 × 110/11 = 7. Leaving out the curvature
            // drops r below 1.
            var result = bestFit.Compute(1);

            Assert.Equal(2, result.Coefficients.Length);
            Assert.Equal(-3, result.Coefficients[1], 6);
            Assert.True(result.CorrelationCoefficient < 1);
        }
    }
}
