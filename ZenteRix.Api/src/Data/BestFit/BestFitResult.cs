namespace ZenteRix.Api.Data.BestFit
{
    internal sealed class BestFitResult : IBestFitResult
    {
        /// <summary>
        /// The coefficients array is stored as passed, so later changes to it show through.
        /// </summary>
        public BestFitResult(double[] coefficients, double correlationCoefficient)
        {
            Coefficients = coefficients;
            CorrelationCoefficient = correlationCoefficient;
        }

        public double[] Coefficients { get; }

        public double CorrelationCoefficient { get; }
    }
}
