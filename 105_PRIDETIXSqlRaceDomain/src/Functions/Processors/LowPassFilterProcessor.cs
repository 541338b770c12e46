namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
    /// <summary>
    /// Passes frequencies below the cut off and smooths those above it.
    /// </summary>
    internal sealed class LowPassFilterProcessor : ButterworthFilterProcessorBase
    {
        protected override double PrimedOutput(double sampleValue)
        {
            return sampleValue;
        }

        protected override void GetNumerator(double cosW0, out double b0, out double b1, out double b2)
        {
            b0 = (1 - cosW0) / 2;
            b1 = 1 - cosW0;
            b2 = (1 - cosW0) / 2;
        }
    }
}
