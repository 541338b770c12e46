using SELNEVO.Core;

namespace ZenteRix.Api.Data.Parameters
{
    /// <summary>
    /// The statistics of a parameter at a statistic level, as a display shows them.
    /// </summary>
    public interface IStatistics : IParameterStatistics
    {
        /// <summary>
        /// The change of the value over the range: its last value less its first.
        /// </summary>
        double Delta { get; }

        /// <summary>
        /// Valid when the range had samples to take the minimum from.
        /// </summary>
        DataStatusType MinimumStatus { get; }

        DataStatusType MaximumStatus { get; }
    }
}
