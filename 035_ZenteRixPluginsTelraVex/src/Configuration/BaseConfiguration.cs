namespace ZenteRix.Plugins.TelraVex.Configuration;
using System;
using System.Collections.Generic;
using System.IO;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Plugins.TelraVex.Recorder;
using ZenteRix.Plugins.Recorders.Common.Configuration;
using ZenteRix.Plugins.Recorders.Common.Configuration.File;

/// <summary>
/// Loads the recorder configuration from a JSON file and gives every parameter in it a channel id,
/// followed by the queue size channel.
/// </summary>
internal class BaseConfiguration
{
    // the base channel id is the part of the map that this recorder is to use. 
    private uint channelId;
    private readonly ILogger logger;
    private readonly string connectionString;
    private readonly RecorderSession recorderSession;
    private readonly ConfigurationParser configurationParser;
    private readonly IList<ChannelDataInfo> channelDataDetails;
    private readonly IList<string> parameterIdsInSessionIdentifier;
    public IDictionary<string, ChannelInfo> ChannelInfo { get; set; }

    public BaseConfiguration(ILogger logger, RecorderSession recorderSession, uint channelId, string connection)
    {
        this.logger = logger;
        // used with the Map and base channel
        this.channelId = channelId;
        connectionString = connection;
        this.recorderSession = recorderSession;
        // info added in files
        // looked up in the GenericDataHandler when the parameter is received
        channelDataDetails = new List<ChannelDataInfo>();
        ChannelInfo = new Dictionary<string, ChannelInfo>();
        parameterIdsInSessionIdentifier = new List<string>();
        configurationParser = new ConfigurationParser(logger);
    }

    /// <summary>
    /// Looks first under the working directory, then in the sibling project folder. Returns false
    /// if neither file exists or parsing yields null.
    /// </summary>
    public bool CreateConfiguration()
    {
        var configFilePath = Directory.GetCurrentDirectory() + "\\RecorderConfiguration\\ELBETIA_Cfg.json";
        if (!System.IO.File.Exists(configFilePath))
        {
            configFilePath = Directory.GetCurrentDirectory() +
                             "\\..\\ZenteRix.Plugins.TelraVex\\RecorderConfiguration\\ELBETIA_Cfg.json";
            if (!System.IO.File.Exists(configFilePath))
            {
                logger.Error("Unable to find the ELBETIA config {0}", configFilePath);
                return false;
            }
        }

        var config = configurationParser.LoadConfiguration(configFilePath);
        if (config == null)
        {
            this.logger.Error("ELBETIA recorder - received invalid configuration");
            return false;
        }

        return ProcessConfig(config);
    }

    private bool ProcessConfig(SessionConfiguration config)
    {
        // these are in addition to the configuration in the file
        // the QueueSize is `how many packets were on the Queues` inside the NATS server
        var groupChannelDefinitions = new List<ChannelDefinition>
        {
            new(Properties.Resources.QueueSize, Properties.Resources.QueueSize.Replace('_', ' '),
                "Queued Packet Count", DataType.STRING)
        };
        // A new GUID per call keeps each stored configuration name unique.
        var configName = $"{config.Configuration.Identifier}_{Guid.NewGuid()}";

        try
        {
            // send the configuration files to processors
            var configurationProcess =
                new ConfigurationProcess(connectionString, configName, channelDataDetails,
                    parameterIdsInSessionIdentifier);
            // all configurations will be in the map at this point 
            configurationProcess.AddConfigurationIntoDatabase(config, groupChannelDefinitions);
            // create the parameter infos from the channel data
            foreach (var channelDataGroup in config.ApplicationGroups)
            {
                // Ids follow the iteration order of groups and parameters. A parameter key that
                // repeats in another group makes Add throw, which fails the whole configuration.
                foreach (var channelData in channelDataGroup.Value.Parameters)
                {
                    var ci = new ChannelInfo(channelData.Value.Units, channelData.Value.Format,
                        channelData.Value.PhysicalRange.Min, channelData.Value.PhysicalRange.Max)
                    {
                        ChannelId = channelId++
                    };
                    ChannelInfo.Add(channelData.Key, ci);
                }
            }

            // add the queue size
            foreach (var definition in groupChannelDefinitions)
            {
                // add it to the configuration
                ChannelInfo ci;
                // Queue size takes the next id after the file parameters, so its id depends on how
                // many parameters the file contains.
                if (!ChannelInfo.TryGetValue(definition.Identifier, out ci))
                {
                    ci = new ChannelInfo {ChannelId = channelId++};
                    ChannelInfo.Add(definition.Identifier, ci);
                }
                else
                {
                    ci.ChannelId = channelId++;
                    ChannelInfo[definition.Identifier] = ci;
                }
            }

            recorderSession.UseLoggingConfigurationSet(configName);
        }
        catch (Exception e)
        {
            this.logger.Error(
                "Failed to process configuration file {0}. Please check the configuration file and restart the recorder. Error: {1}",
                configName, e.Message);
            // The failure is logged and the caller gets false; nothing is rethrown.
            return false;
        }

        return true;
    }
}
