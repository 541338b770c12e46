using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics;

namespace ZenteRix.Api.Data.BestFit
{
    /// <summary>
    /// Least-squares polynomial fit (MathNet.Numerics). Without an order, the orders from 1 up to
    /// <see cref="MaximumOrder"/> (and below the number of samples) are tried and the one with the highest adjusted
    /// R² is taken, so a higher order wins only when it explains more than its extra term costs.
    /// </summary>
    public sealed class PolynomialBestFit : IBestFit
    {
        /// <summary>
        /// The highest order tried.
        /// </summary>
        public const int MaximumOrder = 5;

        private readonly List<double> xValues = new List<double>();
        private readonly List<double> yValues = new List<double>();

        public int SampleCount => xValues.Count;

        public void AddSample(double x, double y)
        {
            xValues.Add(x);
            yValues.Add(y);
        }

        public IBestFitResult Compute()
        {
            var highestOrder = Math.Min(MaximumOrder, SampleCount - 1);
            BestFitResult best = null;
            var bestAdjustedRSquared = double.NegativeInfinity;
            for (var order = 1; order <= highestOrder; order++)
            {
                var result = FitOrder(order);
                var adjustedRSquared = AdjustedRSquared(result.CorrelationCoefficient, order);
                if (best == null || adjustedRSquared > bestAdjustedRSquared)
                {
                    best = result;
                    bestAdjustedRSquared = adjustedRSquared;
                }
            }

            return best ?? FitOrder(Math.Max(0, highestOrder));
        }

        public IBestFitResult Compute(int order)
        {
            return FitOrder(order);
        }

        private BestFitResult FitOrder(int order)
        {
            var x = xValues.ToArray();
            var y = yValues.ToArray();
            var coefficients = Fit.Polynomial(x, y, order);
            var fitted = x.Select(v => Polynomial.Evaluate(v, coefficients));
            var correlation = GoodnessOfFit.R(fitted, y);
            return new BestFitResult(coefficients, double.IsNaN(correlation) ? 0 : correlation);
        }

        private double AdjustedRSquared(double correlationCoefficient, int order)
        {
            var rSquared = correlationCoefficient * correlationCoefficient;
            var freedom = SampleCount - order - 1;
            return freedom > 0 ? 1 - (1 - rSquared) * (SampleCount - 1) / freedom : rSquared;
        }
    }
}
