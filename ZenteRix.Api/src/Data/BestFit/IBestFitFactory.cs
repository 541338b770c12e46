namespace ZenteRix.Api.Data.BestFit
{
    public interface IBestFitFactory
    {
        /// <summary>
        /// A fit with no samples.
        /// </summary>
        IBestFit Create();
    }
}
