/*
 * Turns parameter definitions and configuration items into SQL Race channels, each carrying a
 * fresh identifier from the injected channel ID factory. A parameter definition can yield several
 * channels, all keyed by the parameter identifier: one row-data channel, one synchro channel, and
 * one periodic channel per configured frequency. A configuration item yields a single Signed16Bit
 * channel whose source type follows its value item type. Both paths go through the private
 * GenerateChannel overloads, so each channel consumes one ID from the shared counter, in creation
 * order.
 */
using System;
using System.Collections.Generic;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.SqlRaceConfigProcessor.Factories;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Enumerators;
using DataType = PRIDETIX.SqlRace.Enumerators.DataType;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.SqlRaceConfigProcessor.Factories
{
    internal class ChannelFactory : IChannelFactory
    {
        private readonly IChannelIdFactory channelIdFactory;

        public ChannelFactory(IChannelIdFactory channelIdFactory)
        {
            this.channelIdFactory = channelIdFactory;
        }

        /// <summary>
        /// The returned list holds row data first, then synchro, then periodic channels in
        /// frequency order; with both flags off and no frequencies it is empty.
        /// </summary>
        public IReadOnlyList<Channel> Create(ParameterDefinition parameterDefinition)
        {
            var channels = new List<Channel>();

            // Row-data and synchro channels take an interval of 0, unlike the periodic ones below.
            if (parameterDefinition.IncludesRowData)
            {
                channels.Add(GenerateChannel(
                    0,
                    parameterDefinition.Identifier,
                    ChannelDataSourceType.RowData,
                    parameterDefinition.Identifier));
            }

            if (parameterDefinition.IncludesSynchroData)
            {
                channels.Add(GenerateChannel(
                    0,
                    parameterDefinition.Identifier,
                    ChannelDataSourceType.Synchro,
                    parameterDefinition.Identifier));
            }

            foreach (var frequency in parameterDefinition.Frequencies)
            {
                // The interval is 1,000,000,000 divided by the frequency and truncated to long,
                // e.g. a frequency of 100 gives 10,000,000 and a frequency of 3 gives 333,333,333.
                var interval = (long)(1_000_000_000 / frequency);
                channels.Add(GenerateChannel(
                    interval,
                    parameterDefinition.Identifier,
                    ChannelDataSourceType.Periodic,
                    parameterDefinition.Identifier));
            }

            return channels;
        }

        /// <summary>
        /// Uses the item's own Interval and Signed16Bit instead of the FloatingPoint32Bit default
        /// that the parameter-definition path gets.
        /// </summary>
        public Channel Create(ConfigProcessingItem configProcessingItem)
        {
            var dataType = GetDataType(configProcessingItem.Type);
            return GenerateChannel(
                channelIdFactory.GenerateUniqueChannelId(),
                configProcessingItem.Interval,
                configProcessingItem.Identifier,
                dataType,
                configProcessingItem.Identifier,
                DataType.Signed16Bit);
        }

        /// <summary>
        /// Error items map to row data, while Event and any unlisted value throw
        /// ArgumentOutOfRangeException, so event items cannot be passed to Create.
        /// </summary>
        private static ChannelDataSourceType GetDataType(ValueItemType paramInfoType)
        {
            return paramInfoType switch
            {
                ValueItemType.Periodic => ChannelDataSourceType.Periodic,
                ValueItemType.Row => ChannelDataSourceType.RowData,
                ValueItemType.Synchro => ChannelDataSourceType.Synchro,
                ValueItemType.Error => ChannelDataSourceType.RowData,
                ValueItemType.Event => throw new ArgumentOutOfRangeException(
                    nameof(paramInfoType),
                    paramInfoType,
                    null),
                _ => throw new ArgumentOutOfRangeException(nameof(paramInfoType), paramInfoType, null)
            };
        }

        /// <summary>
        /// Draws the next ID before building, so each call advances the shared counter by one.
        /// </summary>
        private Channel GenerateChannel(
            long interval,
            string identifier,
            ChannelDataSourceType dataSourceType,
            string parameterChannelKey,
            DataType dataType = DataType.FloatingPoint32Bit)
        {
            return GenerateChannel(
                channelIdFactory.GenerateUniqueChannelId(),
                interval,
                identifier,
                dataSourceType,
                parameterChannelKey,
                dataType);
        }

        /// <summary>
        /// The last constructor argument is false for every channel built here.
        /// </summary>
        private static Channel GenerateChannel(
            uint channelId,
            long interval,
            string identifier,
            ChannelDataSourceType dataSourceType,
            string parameterChannelKey,
            DataType dataType = DataType.FloatingPoint32Bit)
        {
            return new Channel(
                channelId,
                identifier,
                interval,
                dataType,
                dataSourceType,
                parameterChannelKey,
                false);
        }
    }
}
