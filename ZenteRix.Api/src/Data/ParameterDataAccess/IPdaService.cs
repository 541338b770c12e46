using SELNEVO.Core;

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
    }
}
