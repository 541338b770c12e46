using System.Collections.Generic;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Tracks which data access objects were created for each function parameter in each session.
    /// </summary>
    internal interface IParameterDataAccessObjectsTracker
    {
        /// <summary>
        /// Associates the particular parameter instance with the session and pda instances.
        /// </summary>
        void Associate(SessionKey sessionKey, IFunctionParameter parameter, IParameterDataAccess pda);

        /// <summary>
        /// Returns every data access associated with this session and parameter pair.
        /// </summary>
        IReadOnlyList<IParameterDataAccess> GetAllPdasAssociatedWith(SessionKey sessionKey, IFunctionParameter parameter);
    }
}
