/*
 * Consumes configuration packets and reports results through the ConfigurationProcessed event
 * rather than a return value. It can also drop whatever it has cached.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Handlers
{
    internal interface IConfigurationPacketHandler
    {
        event EventHandler<ConfigurationProcessedEventArgs> ConfigurationProcessed;
        void Handle(IPacketContainer<ConfigurationData> packet);
        void ClearCache();
    }
}
