namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

/// <summary>
/// The physical units in which channel frequencies are measured.
/// </summary>
/// <remarks>
/// Channel frequencies are stored internally as an <see cref="double"/>
/// representation of the frequency value as it has been entered. All
/// data "plumbing" expects the frequency value to be in Hertz, but as
/// our users are accustomed to our experience which often requires frequencies
/// in other units, we must persist the original unit of measure the user identifies
/// for frequency-related values. In this way we are enabled to precisely record
/// periodic intervals while explicitly retaining the original user-entered frequency
/// value unchanged.
/// </remarks>
public enum FrequencyUnit : int
{
    /// <summary>
    /// Hertz, cycles per second.
    /// </summary>
    Hz = 1,

    /// <summary>
    /// Kilohertz, thousands of cycles per second.
    /// </summary>
    KHz = 1000,

    /// <summary>
    /// Megahertz, millions of cycles per second.
    /// </summary>
    MHz = 1000000,

    /// <summary>
    /// Gigahertz, billions of cycles per second.
    /// </summary>
    GHz = 1000000000
}
