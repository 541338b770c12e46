/*
 * Contract for a component that is fed packet containers one at a time through Handle and reports
 * its output only through the three events.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using System;
using System.Collections.Generic;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Handlers
{
    internal interface IPacketContainerHandler
    {
        /// <summary>
        /// Raised with a read-only batch of DTOs, not one event per DTO.
        /// </summary>
        event EventHandler<IReadOnlyList<ISqlRaceDto>> SqlRaceDtosReady;
        event EventHandler<ConfigurationProcessedEventArgs> StartingConfigurationProcessing;
        event EventHandler<ConfigurationProcessedEventArgs> ConfigurationProcessed;
        void Handle(IPacketContainer packetContainer);
    }
}
