/*
 * Accumulates the numeric results of repeated traced operations. Each OnEndOperation takes the
 * finished operation's number as the latest value and pushes it into running statistics. Value
 * shows either that single number or a summary of count, last, mean and maximum. OnStartOperation
 * does nothing.
 */
namespace ZenteRix.Diagnostics.Tracer
{
    using System;
    using MathNet.Numerics.Statistics;

    public sealed class DoubleTracerResult : ITracerResult
    {
        private double lastValue;
        /// <summary>
        /// Created on the first OnEndOperation, so IsValueCreated tells Value whether any operation
        /// has ended yet.
        /// </summary>
        private readonly Lazy<RunningStatistics> results = new Lazy<RunningStatistics>();

        public DoubleTracerResult(double value)
        {
            this.lastValue = value;
        }

        public string Value
        {
            get
            {
                // Example: built with 1.23456 and never ended, this gives "1.235". After
                // operations end with 2 and 4, it gives "Count(2);Last(4);Avg(3);Max(4)".
                return !this.results.IsValueCreated
                    ? $"{Math.Round(this.lastValue, 3)}"
                    : $"Count({this.results.Value.Count});Last({Math.Round(this.lastValue, 3)});Avg({Math.Round(this.results.Value.Mean, 3)});Max({Math.Round(this.results.Value.Maximum, 3)})";
            }
        }

        #region ITracerResult implementation

        public void OnEndOperation(ITracerResult result)
        {
            // A result of any other type leaves lastValue unchanged, so the previous number is
            // pushed again.
            if (result is DoubleTracerResult doubleTracerResult)
            {
                this.lastValue = doubleTracerResult.lastValue;
            }

            this.results.Value.Push(this.lastValue);
        }

        public void OnStartOperation(ITracerResult result)
        {
            // do nothing
        }

        #endregion
    }
}
