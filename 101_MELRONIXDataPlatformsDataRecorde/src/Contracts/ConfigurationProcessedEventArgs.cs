/*
 * Event arguments that pair a PacketContainerHandleResult with the IPacketContainer of
 * ConfigurationData it goes with; both are set in the constructor and exposed only as read-only
 * properties.
 */
using System;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;

internal class ConfigurationProcessedEventArgs : EventArgs
{
    public ConfigurationProcessedEventArgs(PacketContainerHandleResult packetContainerHandleResult, IPacketContainer<ConfigurationData> packetContainer)
    {
        this.PacketContainerHandleResult = packetContainerHandleResult;
        this.PacketContainer = packetContainer;
    }

    public PacketContainerHandleResult PacketContainerHandleResult { get; }

    public IPacketContainer<ConfigurationData> PacketContainer { get; }
}
