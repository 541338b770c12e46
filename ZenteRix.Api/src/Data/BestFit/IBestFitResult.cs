namespace ZenteRix.Api.Data.BestFit
{
    public interface IBestFitResult
    {
        /// <summary>
        /// The polynomial's coefficients, lowest power first: y = c0 + c1·x + c2·x² + ...
        /// </summary>
        double[] Coefficients { get; }

        /// <summary>
        /// The correlation of the fitted values with the samples (1 for a perfect fit).
        /// </summary>
        double CorrelationCoefficient { get; }
    }
}
