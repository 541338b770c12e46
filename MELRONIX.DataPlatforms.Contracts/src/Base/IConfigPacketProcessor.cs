using System;
using MELRONIX.DataPlatforms.Contracts.Specification.Entities;

namespace MELRONIX.DataPlatforms.Contracts.Base
{
    /// <summary>
    /// Processes the configuration a session announces: raises ProcessedConfigWithRda with the
    /// configuration read, or one of the failure events for the CFG or a PGV it names.
    /// </summary>
    public interface IConfigPacketProcessor
    {
        event EventHandler<SessionCfgProcessedEventArgs> ProcessedConfigWithRda;

        event EventHandler<SessionCfgProcessingFailedEventArgs> ConfigProcessingFailed;

        event EventHandler<SessionPgvProcessingFailedEventArgs> PgvProcessingFailed;
    }
}
