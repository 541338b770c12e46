using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.Parameters
{
    /// <summary>
    /// Encapsulates the retrieving and saving of <see cref="ParameterBase"/>
    /// instances using a database. Items are cached automatically for
    /// the duration of the session.
    /// </summary>
    internal interface IParameterRepository : ISessionSpecific
    {
        /// <summary>
        /// The flag separates the first addition of channels from later ones.
        /// </summary>
        void AddChannels(SessionContext sessionContext, IEnumerable<Channel> channels, bool initialAdd);
        /// <summary>
        /// Passes new and modified parameters apart, together with the channel and group mappings,
        /// in one call.
        /// </summary>
        void AddParameters(SessionContext sessionContext, IEnumerable<ParameterBase> newParameters,
            IEnumerable<ParameterBase> modifiedParameters, IEnumerable<KeyValuePair<string, uint>> channelMappings,
            IEnumerable<KeyValuePair<string, string>> groupMappings);
    }
}
