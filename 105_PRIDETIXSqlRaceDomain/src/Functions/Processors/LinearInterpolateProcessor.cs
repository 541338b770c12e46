using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
    /// <summary>
    /// Looks an input up in a line read from a text file: one "x,y" point per line in ascending x
    /// (blank lines and lines starting with '#' are skipped). Between points the value is
    /// interpolated linearly; outside them the end value is held. The file is read once.
    /// </summary>
    internal sealed class LinearInterpolateProcessor : IProcessor
    {
        private ParameterDataAccessBase pda;
        private double[] breakPoints;
        private double[] values;

        public double CurrentValue { get; private set; }

        public double Execute(IExecutionContext executionContext, string fileName, string parameterId, long timestamp)
        {
            if (pda == null)
            {
                pda = executionContext.Session.CreateParameterDataAccess(parameterId);
            }

            return Execute(fileName, pda.ValueAt(timestamp), timestamp);
        }

        public double Execute(string fileName, double input, long timestamp)
        {
            if (breakPoints == null)
            {
                var points = File.ReadAllLines(fileName)
                    .Select(x => x.Trim())
                    .Where(x => x.Length > 0 && !x.StartsWith("#", StringComparison.Ordinal))
                    .Select(x => x.Split(',').Select(v => double.Parse(v, NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray())
                    .ToList();
                breakPoints = points.Select(x => x[0]).ToArray();
                values = points.Select(x => x[1]).ToArray();
            }

            return CurrentValue = Interpolate(breakPoints, values, input);
        }

        internal static double Interpolate(double[] breakPoints, double[] values, double input)
        {
            if (double.IsNaN(input) || breakPoints.Length == 0)
            {
                return double.NaN;
            }

            if (input <= breakPoints[0])
            {
                return values[0];
            }

            var last = breakPoints.Length - 1;
            if (input >= breakPoints[last])
            {
                return values[last];
            }

            var upper = Array.FindIndex(breakPoints, x => x > input);
            return Infrastructure.Utilities.LinearInterpolate(breakPoints[upper - 1], values[upper - 1], breakPoints[upper], values[upper], input);
        }
    }
}
