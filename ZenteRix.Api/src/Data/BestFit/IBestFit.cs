namespace ZenteRix.Api.Data.BestFit
{
    /// <summary>
    /// A least-squares polynomial fit of y over x, over the samples added.
    /// </summary>
    public interface IBestFit
    {
        int SampleCount { get; }

        void AddSample(double x, double y);

        /// <summary>
        /// The fit of the order (at most <see cref="PolynomialBestFit.MaximumOrder"/>) that suits the samples best.
        /// </summary>
        IBestFitResult Compute();

        /// <summary>
        /// The fit of the order given.
        /// </summary>
        IBestFitResult Compute(int order);
    }
}
