using System;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Signals
{
    /// <summary>
    /// Signal which occurs when a new best fit line has been calculated for plotted
    /// data set.
    /// </summary>
    internal sealed class CurrentSampleSetBestFitLineCalculated : ISignal
    {
        /// <summary>
        /// The array is stored as given rather than copied, so the sender must not change it
        /// afterwards.
        /// </summary>
        public CurrentSampleSetBestFitLineCalculated(double[] coefficients)
        {
            Coefficients = coefficients;
        }

        /// <summary>
        /// The coefficients of the best-fit line parameters.
        /// </summary>
        public double[] Coefficients { get; }

        /// <summary>
        /// Signal ID shared by instances of CurrentSampleSetBestFitLineCalculated.
        /// </summary>
        public Guid SignalId => SignalIds.CurrentSampleSetBestFitLineCalculatedId;
    }
}
