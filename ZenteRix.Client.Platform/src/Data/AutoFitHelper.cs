using ZenteRix.Api.Data;

namespace ZenteRix.Client.Platform.Data
{
    /// <inheritdoc cref="IAutoFitHelper"/>
    public sealed class AutoFitHelper : IAutoFitHelper
    {
        public double CalculatePercentageDifference(double primaryLapLength, double secondaryLapLength)
        {
            // Zero primary length gives 0 instead of dividing by zero; e.g. 100 and 102 gives 2.
            return primaryLapLength == 0 ? 0 : (secondaryLapLength - primaryLapLength) / primaryLapLength * 100d;
        }

        public double AutoFitValue(double value, double primaryLapLength, double secondaryLapLength)
        {
            // Scales by the length ratio, e.g. 50 with 100 and 102 gives 51; zero primary returns
            // value unchanged.
            return primaryLapLength == 0 ? value : value * secondaryLapLength / primaryLapLength;
        }
    }
}
