using SELNEVO.Core;
using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Api.Data.ParameterDataAccess
{
    /// <summary>
    /// Gives parameter data access over loaded composite sessions.
    /// </summary>
    public interface IPdaService
    {
        /// <summary>
        /// The data access of the parameter in the composite session; null when either is not loaded.
        /// </summary>
        ICompositePdaAdapter GetCompositePda(CompositeSessionKey key, string parameterIdentifier);

        /// <summary>
        /// The times from start to end (both included) at the frequency (Hz).
        /// </summary>
        long[] TimestampsFor(long start, long end, double frequency);

        /// <summary>
        /// The values as the parameter shows them (its text conversion or format string).
        /// </summary>
        string[] GetFormattedValues(IParameter parameter, double[] values);
    }
}
