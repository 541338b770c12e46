/*
 * Fits polynomials to sample points by least squares and scores each fit by R squared. The
 * explicit-order ComputeBestFit splits the points into X and Y arrays, solves for coefficients,
 * turns them into a SingleVarFunction, applies it to the sample X values and compares the modelled
 * Y with the observed Y. The overload without an order calls it for rising orders until a fit
 * scores well enough. The bound helpers pass the sample through GroupAndReduce with Max or Min and
 * then fit what comes back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics.LinearRegression;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors.BestFit
{
    public class BestFitProcessor
    {
        /// <summary>
        /// Highest polynomial order the automatic search tries.
        /// </summary>
        public const int GoodnessMaxOrderDefault = 5;
        /// <summary>
        /// Lowest R squared at which the automatic search accepts a fit.
        /// </summary>
        public const double GoodnessAcceptabilityDefault = 0.7;

        /// <summary>
        /// The sample is enumerated several times here and in PolynomialFit, so a lazy sequence is
        /// re-evaluated on each pass.
        /// </summary>
        public PolyfitResult ComputeBestFit(IEnumerable<Point> sample, int order)
        {
            var function = PolynomialFit(sample, order);

            var modelledSamples = function.Apply(sample.Select(s => s.X).ToArray());
            // Modelled and observed Y values line up by position, because both come from the same
            // sample order.
            var gof = GoodnessOfFit(modelledSamples.Select(s => s.Y).ToArray(), sample.Select(s => s.Y).ToArray());

            return new PolyfitResult(function, gof);
        }

        public PolyfitResult ComputeBestFit(IEnumerable<Point> sample)
        {
            const int maxOrder = GoodnessMaxOrderDefault;
            const double goodnessThreshold = GoodnessAcceptabilityDefault;

            var result = new PolyfitResult();
            // The order < pointCount test keeps each order within PolynomialFit's need for order +
            // 1 points, so 3 points allow only orders 0 to 2.
            var pointCount = sample.Count();
            // Tries orders 0 to 5 and stops at the first with R squared of at least 0.7; if none
            // reaches it, the result of the highest order the sample supports is returned.
            for (int order = 0; order <= maxOrder && (order == 0 || order < pointCount); order++)
            {
                result = ComputeBestFit(sample, order);

                if (result.GoodnessOfFit >= goodnessThreshold)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the coefficients lowest power first, so element j multiplies x to the power j.
        /// </summary>
        internal double[] PolynomialFit(double[] x, double[] y, int order)
        {
            if (x.Length != y.Length)
            {
                throw new ArgumentException("Arrays x and y must be of equal size");
            }

            if (order < 0)
            {
                throw new ArgumentException("order must be greater or equal to Zero");
            }

            // A fit of order n has n + 1 unknowns, so order 2 needs at least 3 points.
            if (x.Length <= order)
            {
                throw new ArgumentException($"Arrays {nameof(x)} and {nameof(y)} must contain at least {(order + 1)} elements for regression of order {order}");
            }

            // Row i holds the powers of x[i] from 0 to order; for x = 2 and order 2 that row is
            // [1, 2, 4].
            var matrix = DenseMatrix.Create(x.Length, order + 1, (i, j) => Math.Pow(x[i], j));
            var vector = DenseVector.OfArray(y);

            // QR decomposition gives the least-squares solution of matrix times coefficients
            // approximately equal to y.
            var coefficients = MultipleRegression.QR(matrix, vector);

            return coefficients.ToArray();
        }

        private SingleVarFunction PolynomialFit(IEnumerable<Point> sample, int order)
        {
            var x = sample.Select(s => s.X).ToArray();
            var y = sample.Select(s => s.Y).ToArray();

            return new SingleVarFunction(PolynomialFit(x, y, order));
        }

        private double GoodnessOfFit(double[] modelledSamples, double[] observedSampes)
        {
            // R squared is 1 for a perfect fit and falls as the model explains less of the
            // observed variation.
            return MathNet.Numerics.GoodnessOfFit.RSquared(modelledSamples, observedSampes);
        }

        private PolyfitResult UpperboundFitResult(IEnumerable<Point> sample, int order)
        {
            var samplesGrouped = sample.GroupAndReduce(c => c.Max());

            return ComputeBestFit(samplesGrouped, order);
        }

        private PolyfitResult LowerboundFitResult(IEnumerable<Point> sample, int order)
        {
            var samplesGrouped = sample.GroupAndReduce(c => c.Min());

            return ComputeBestFit(samplesGrouped, order);
        }
    }
}
