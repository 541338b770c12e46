using System.Collections.Generic;
using CDSimClient.Interop.Pcu;

namespace ZenteRix.Plugins.PCUDash.Interfaces
{
    /// <summary>
    /// Gives read-only access to the stored simulator descriptions; the overload that takes a
    /// display name looks up a single entry.
    /// </summary>
    internal interface IPcuDashInfoPersistenceService
    {
        /// <summary>
        /// Reads all Pcu/Dash properties from the given directory
        /// </summary>
        /// <returns>List of Pcu/Dash Info</returns>
        IReadOnlyList<PcuDashInfo> Get();

        /// <summary>
        /// Returns the Pcu/Dash information based on the Pcu/Dash name
        /// </summary>
        /// <param name="displayName">The Pcu/Dash sim name</param>
        /// <returns>Pcu/Dash Info of the corresponding name</returns>
        PcuDashInfo Get(string displayName);
    }
}
