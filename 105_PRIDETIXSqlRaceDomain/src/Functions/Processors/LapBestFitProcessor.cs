using System;
using System.Collections.Generic;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Functions.Processors.BestFit;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
    /// <summary>
    /// Fits y against x over the lap that holds the timestamp with a polynomial of "order"
    /// coefficients (2 is a straight line) and returns coefficient coefficientIndex, lowest power
    /// first, or the fit's R squared for index -2. Each y sample is paired with the latest x at or
    /// before it. The fit is made once per lap; NaN when there is no lap or too few points.
    /// </summary>
    internal sealed class LapBestFitProcessor : IProcessor
    {
        private const int GoodnessOfFitIndex = -2;

        private readonly BestFitProcessor bestFitProcessor = new BestFitProcessor();
        private LapBestFitPdaBatchReadAdapter xReader;
        private LapBestFitPdaBatchReadAdapter yReader;
        private ILap fittedLap;
        private int fittedOrder;
        private PolyfitResult fit;

        public double CurrentValue { get; private set; }

        public double Execute(IExecutionContext executionContext, string parameterXId, string parameterYId, int order, int coefficientIndex, long timestamp)
        {
            var lap = executionContext.Session.LapCollection.FindLap(timestamp);
            if (lap == null)
            {
                return CurrentValue = double.NaN;
            }

            // The readers are bound to the parameter ids of the first call that finds a lap; later
            // calls keep reading those same two parameters.
            if (xReader == null)
            {
                xReader = new LapBestFitPdaBatchReadAdapter(executionContext.Session, parameterXId);
                yReader = new LapBestFitPdaBatchReadAdapter(executionContext.Session, parameterYId);
            }

            // The fit is cached per lap object and order, so calls for other timestamps in the
            // same lap reuse it. A different lap instance or a new order refits.
            if (!ReferenceEquals(lap, fittedLap) || order != fittedOrder)
            {
                fittedLap = lap;
                fittedOrder = order;
                fit = Fit(lap, order);
            }

            if (fit == null)
            {
                return CurrentValue = double.NaN;
            }

            if (coefficientIndex == GoodnessOfFitIndex)
            {
                return CurrentValue = fit.GoodnessOfFit;
            }

            var coefficients = fit.Function.Coefficients;
            // Any index other than -2 outside the coefficient array gives NaN instead of throwing.
            return CurrentValue = coefficientIndex >= 0 && coefficientIndex < coefficients.Length ? coefficients[coefficientIndex] : double.NaN;
        }

        private PolyfitResult Fit(ILap lap, int order)
        {
            xReader.SetLap(lap);
            yReader.SetLap(lap);
            var xSamples = ReadAll(xReader);
            var ySamples = ReadAll(yReader);

            var points = new List<Point>();
            var xIndex = -1;
            // This is a merge walk over both lists in read order. For example, with x at 0, 10 and
            // 20 and y at 5 and 15, y(5) pairs with x(0) and y(15) with x(10). Any y read before
            // the first x is dropped.
            foreach (var (time, y) in ySamples)
            {
                while (xIndex + 1 < xSamples.Count && xSamples[xIndex + 1].Time <= time)
                {
                    xIndex++;
                }

                if (xIndex >= 0)
                {
                    points.Add(new Point(xSamples[xIndex].Value, y));
                }
            }

            try
            {
                // Order counts coefficients, so the polynomial degree is order - 1; for example,
                // order 2 gives degree 1. A fit rejected with ArgumentException yields null, and
                // so NaN.
                return bestFitProcessor.ComputeBestFit(points, order - 1);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        private static List<(long Time, double Value)> ReadAll(LapBestFitPdaBatchReadAdapter reader)
        {
            var samples = new List<(long Time, double Value)>();
            // Reading stops at the first empty batch. Only the first sample of each batch is
            // taken.
            for (var next = reader.GetNextSamples(); next.SampleCount > 0; next = reader.GetNextSamples())
            {
                // Missing or NaN samples are left out, so they never enter the pairing or the fit.
                if (next.DataStatus[0] != DataStatusType.Missing && !double.IsNaN(next.Data[0]))
                {
                    samples.Add((next.Timestamp[0], next.Data[0]));
                }
            }

            return samples;
        }
    }
}
