namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
    /// <summary>
    /// Passes frequencies above the cut off and removes those below it, so a steady input settles
    /// at 0.
    /// </summary>
    internal sealed class HighPassFilterProcessor : ButterworthFilterProcessorBase
    {
        protected override double PrimedOutput(double sampleValue)
        {
            return 0;
        }

        protected override void GetNumerator(double cosW0, out double b0, out double b1, out double b2)
        {
            b0 = (1 + cosW0) / 2;
            b1 = -(1 + cosW0);
            b2 = (1 + cosW0) / 2;
        }
    }
}
