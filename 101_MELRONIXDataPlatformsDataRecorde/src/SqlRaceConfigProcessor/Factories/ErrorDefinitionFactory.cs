/*
 * Expands one error configuration item into a SQL Race error definition backed by two parameters,
 * a logged one and a current one, each with its own channel. For each, it derives a configuration
 * item of type Error, gets a channel from the channel factory, gets a parameter from the parameter
 * factory and merges the channel into it. The error definition refers to both parameters by
 * identifier, and the returned DTO bundles it with the two channels and two parameters.
 */
using System;
using System.Collections.Generic;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.SqlRaceConfigProcessor.Factories;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Enumerators;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.SqlRaceConfigProcessor.Factories
{
    /// <summary>
    ///     Is responsible for creating <see cref="ErrorDefinition"/>'s.
    /// </summary>
    internal class ErrorDefinitionFactory : IErrorDefinitionFactory
    {
        private readonly IChannelFactory channelFactory;
        private readonly IParameterFactory parameterFactory;

        public ErrorDefinitionFactory(
            IChannelFactory channelFactory,
            IParameterFactory parameterFactory)
        {
            this.channelFactory = channelFactory;
            this.parameterFactory = parameterFactory;
        }

        public ErrorDefinitionDto Create(
            string dataSource,
            string sessionKey,
            ConfigItemNameInfo nameInfo,
            ConfigProcessingItem itemInfo)
        {
            // Names of 150 characters or more are replaced by a new GUID, a colon and the app
            // group, e.g. a 145-character identifier becomes 151 characters with the "Logged"
            // prefix and is replaced.
            var configProcessingItemName = $"Logged{itemInfo.Identifier}";
            if (configProcessingItemName.Length >= 150) configProcessingItemName = Guid.NewGuid() + ":" + nameInfo.AppGroup;

            // Identifier and name are both the derived string, the interval is 0, and type Error
            // maps to a row-data channel in the channel factory.
            var configProcessingItem = new ConfigProcessingItem(
                dataSource,
                sessionKey,
                configProcessingItemName,
                configProcessingItemName,
                0,
                ValueItemType.Error,
                itemInfo.Description);

            // The same length rule applies with the "Current" prefix; each replacement draws its
            // own GUID, so the two names differ even when both are replaced.
            var configProcessingItemDisjoint = $"Current{itemInfo.Identifier}";
            if (configProcessingItemDisjoint.Length >= 150) configProcessingItemDisjoint = Guid.NewGuid() + ":" + nameInfo.AppGroup;

            var configProcessingItemD = new ConfigProcessingItem(
                dataSource,
                sessionKey,
                configProcessingItemDisjoint,
                configProcessingItemDisjoint,
                0,
                ValueItemType.Error,
                itemInfo.Description);

            // The logged channel draws its ID from the counter before the current channel does.
            var loggedChannel = channelFactory.Create(configProcessingItem);
            var currentChannel = channelFactory.Create(configProcessingItemD);

            // The parameter factory takes the name up to the first colon, so a GUID-replaced
            // identifier gets the GUID as its name.
            var loggedParameter = parameterFactory.Create(
                new ConfigItemNameInfo(nameInfo.AppGroup, configProcessingItemName),
                configProcessingItem);
            loggedParameter.MergeChannels(new List<IChannel> { loggedChannel });
            var currentParameter = parameterFactory.Create(
                new ConfigItemNameInfo(nameInfo.AppGroup, configProcessingItemDisjoint),
                configProcessingItemD);
            currentParameter.MergeChannels(new List<IChannel> { currentChannel });

            // The current parameter's identifier is passed before the logged one, and the last
            // argument is 0.
            var errorDefinition = new ErrorDefinitionDto(
                new ErrorDefinition(
                    itemInfo.Name,
                    nameInfo.AppGroup,
                    currentParameter.Identifier,
                    loggedParameter.Identifier,
                    itemInfo.Description,
                    0),
                currentChannel,
                loggedChannel,
                currentParameter,
                loggedParameter);
            return errorDefinition;
        }
    }
}
