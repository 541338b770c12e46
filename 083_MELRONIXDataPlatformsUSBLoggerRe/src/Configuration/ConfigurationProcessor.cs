/*
 * Turns each processed session configuration into a ConfigurationData packet and raises
 * ConfigProcessed with it. The constructor subscribes to the config packet processor's
 * ProcessedConfigWithRda event, so processing is driven by that event and not by direct calls. The
 * handler flattens the row parameters, maps events and groups through the injected factories, and
 * wraps the result with the data source fixed at construction.
 */
using MELRONIX.DataPlatforms.Contracts.Base;
using MELRONIX.DataPlatforms.Contracts.Specification.Entities;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Contracts;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Configuration.Abstraction;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Configuration.Abstraction.Factories;
using System;
using System.Linq;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Configuration
{
    internal class ConfigurationProcessor : IConfigurationProcessor
    {
        private readonly IEventDefinitionFactory eventDefinitionFactory;
        private readonly IParameterDefinitionFactory parameterDefinitionFactory;
        private readonly IGroupDefinitionFactory groupDefinitionFactory;

        public event EventHandler<IPacketContainer> ConfigProcessed;

        private readonly string dataSource;

        public ConfigurationProcessor(
            IEventDefinitionFactory eventDefinitionFactory,
            IParameterDefinitionFactory parameterDefinitionFactory,
            IGroupDefinitionFactory groupDefinitionFactory,
            IConfigPacketProcessor configPacketProcessor,
            string dataSource)
        {
            this.eventDefinitionFactory = eventDefinitionFactory;
            this.parameterDefinitionFactory = parameterDefinitionFactory;
            this.groupDefinitionFactory = groupDefinitionFactory;

            // Subscribing here means every config processed after construction reaches the
            // handler, and the publisher keeps a reference to this instance through the delegate.
            configPacketProcessor.ProcessedConfigWithRda += ConfigPacketProcessor_ProcessedConfigWithRda;

            this.dataSource = dataSource;
        }

        private void ConfigPacketProcessor_ProcessedConfigWithRda(object sender,
            SessionCfgProcessedEventArgs e)
        {
            var cfg = e.CfgResultInfo;
            // RowInfo is nested two levels deep, so two SelectMany calls flatten it; for example,
            // 2 rows with 3 entries of 4 parameters each give 12 entries and 24 definitions, in
            // enumeration order.
            var parameters = cfg.RowInfo.SelectMany(x => x.Value.SelectMany(y => y.Value))
                .Select(parameterDefinitionFactory.Create).ToList();
            // ToList runs the factories now, so a throwing mapping (for example an unknown data
            // type or priority) escapes the handler before any event is raised.
            var events = cfg.EventDescriptionInfo.Values.Select(eventDefinitionFactory.Create).ToList();
            var groups = cfg.GroupCalcInfo.Values.Select(groupDefinitionFactory.Create).ToList();

            var config = new ConfigurationData(cfg.Id.ToString(), parameters, events, groups, false, 0, 0);
            var containerConfig = new PacketContainer<ConfigurationData>(dataSource, e.SessionKey,
                nameof(ConfigurationData), config, "USBLogger");

            // With no subscribers the null-conditional call does nothing, and the built packet is
            // discarded.
            ConfigProcessed?.Invoke(this, containerConfig);
        }
    }
}
