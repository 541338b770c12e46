namespace ZenteRix.Api.Data.BestFit
{
    public sealed class BestFitFactory : IBestFitFactory
    {
        /// <summary>
        /// Each call returns a new polynomial fitter.
        /// </summary>
        public IBestFit Create()
        {
            return new PolynomialBestFit();
        }
    }
}
