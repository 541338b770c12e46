using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors.BestFit
{
    /// <summary>
    /// A polynomial in one variable, coefficients lowest power first: {1, 2} is 1 + 2x.
    /// </summary>
    public sealed class SingleVarFunction
    {
        public SingleVarFunction(double[] coefficients)
        {
            Coefficients = coefficients;
        }

        public double[] Coefficients { get; }

        public double Evaluate(double x)
        {
            // Horner's rule, from the highest power down.
            var result = 0.0;
            for (var i = Coefficients.Length - 1; i >= 0; i--)
            {
                result = result * x + Coefficients[i];
            }

            return result;
        }

        public IEnumerable<Point> Apply(double[] xs)
        {
            return xs.Select(x => new Point(x, Evaluate(x))).ToList();
        }
    }
}
