namespace ZenteRix.Api.Data
{
    /// <summary>
    /// Fits a compared lap onto the primary lap: a distance into the primary lap is scaled to the same
    /// share of the compared lap, when the two lap lengths differ by little enough.
    /// </summary>
    public interface IAutoFitHelper
    {
        /// <summary>
        /// How much longer (positive) or shorter (negative) the compared lap is than the primary lap, in
        /// percent of the primary lap.
        /// </summary>
        double CalculatePercentageDifference(double primaryLapLength, double secondaryLapLength);

        /// <summary>
        /// The value (a distance into the primary lap) scaled to the same share of the compared lap.
        /// </summary>
        double AutoFitValue(double value, double primaryLapLength, double secondaryLapLength);
    }
}
