using System.Collections.Generic;
using MELRONIX.DataPlatforms.Contracts.Specification.Entities;

namespace MELRONIX.DataPlatforms.EngineeringConversion.Core.Abstractions
{
    /// <summary>
    /// Holds, per session, the configuration its logged config message names, and gives the rows and
    /// events of it that conversion needs.
    /// </summary>
    public interface ISessionBasedEssentialsService
    {
        void ProcessConfig(string dataSource, string sessionKey, uint configId);

        bool TryGetRowParameters(string sessionKey, ushort pgvId, ushort rowId, out IReadOnlyList<ParameterCalcInfo> parameters);

        bool TryGetEventDescription(string sessionKey, uint eventId, out EventDescriptionInfo eventDescription);

        void RemoveSession(string sessionKey);
    }
}
