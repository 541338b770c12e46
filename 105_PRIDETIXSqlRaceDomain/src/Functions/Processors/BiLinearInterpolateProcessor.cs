using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
    /// <summary>
    /// Looks two inputs up in a grid read from a comma separated text file: the first line holds
    /// the x break points after an empty first cell, each further line a y break point followed by
    /// the values at each x (blank lines and lines starting with '#' are skipped). Inside the grid
    /// the value is interpolated bilinearly; outside it the inputs are held at the grid's edges.
    /// The file is read once.
    /// </summary>
    internal sealed class BiLinearInterpolateProcessor : IProcessor
    {
        private ParameterDataAccessBase pdaX;
        private ParameterDataAccessBase pdaY;
        private double[] breakXPoints;
        private double[] breakYPoints;
        private double[][] rows;

        public double CurrentValue { get; private set; }

        public double Execute(IExecutionContext executionContext, string fileName, string parameterXId, string parameterYId, long timestamp)
        {
            if (pdaX == null)
            {
                pdaX = executionContext.Session.CreateParameterDataAccess(parameterXId);
                pdaY = executionContext.Session.CreateParameterDataAccess(parameterYId);
            }

            return Execute(fileName, pdaX.ValueAt(timestamp), pdaY.ValueAt(timestamp), timestamp);
        }

        public double Execute(string fileName, double inputX, double inputY, long timestamp)
        {
            if (breakXPoints == null)
            {
                var lines = File.ReadAllLines(fileName)
                    .Select(x => x.Trim())
                    .Where(x => x.Length > 0 && !x.StartsWith("#", StringComparison.Ordinal))
                    .Select(x => x.Split(','))
                    .ToList();
                breakXPoints = lines[0].Skip(1).Select(Parse).ToArray();
                var valueLines = lines.Skip(1).Select(x => x.Select(Parse).ToArray()).ToList();
                breakYPoints = valueLines.Select(x => x[0]).ToArray();
                rows = valueLines.Select(x => x.Skip(1).ToArray()).ToArray();
            }

            if (double.IsNaN(inputY) || breakYPoints.Length == 0)
            {
                return CurrentValue = double.NaN;
            }

            // Interpolate along x within the two rows around y, then between those two results.
            var y = Math.Min(Math.Max(inputY, breakYPoints[0]), breakYPoints[breakYPoints.Length - 1]);
            var upper = Array.FindIndex(breakYPoints, b => b >= y);
            var lower = upper > 0 && breakYPoints[upper] > y ? upper - 1 : upper;
            var lowerValue = LinearInterpolateProcessor.Interpolate(breakXPoints, rows[lower], inputX);
            var upperValue = LinearInterpolateProcessor.Interpolate(breakXPoints, rows[upper], inputX);
            return CurrentValue = LinearInterpolateProcessor.Interpolate(new[] { breakYPoints[lower], breakYPoints[upper] }, new[] { lowerValue, upperValue }, y);
        }

        private static double Parse(string value)
        {
            return double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
