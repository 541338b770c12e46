namespace PRIDETIX.SqlRace.Domain.Functions.Processors.BestFit
{
    /// <summary>
    /// A fitted polynomial with its R squared against the samples it was fitted to.
    /// </summary>
    public sealed class PolyfitResult
    {
        public PolyfitResult()
        {
        }

        public PolyfitResult(SingleVarFunction function, double goodnessOfFit)
        {
            Function = function;
            GoodnessOfFit = goodnessOfFit;
        }

        public SingleVarFunction Function { get; }

        public double GoodnessOfFit { get; }
    }
}
