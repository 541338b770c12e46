/*
 * Builds the programmatic (code-defined, not file-based) recorder configurations for fixed session
 * and heartbeat channel groups and for parameters discovered at runtime, and writes each group to
 * the database. Each public method first fills ChannelInfo with per-channel formatting, then hands
 * a list of ChannelDefinition objects to ProcessConfiguration. ProcessConfiguration gives each
 * channel the next id from the shared channelId counter, inserts the group map and switches the
 * recorder session to the new configuration set. Because the counter persists across calls, later
 * groups receive ids after earlier ones.
 */
namespace ZenteRix.Plugins.TelraVex.Configuration;
using System;
using System.Collections.Generic;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Plugins.TelraVex.Recorder;
using ZenteRix.Plugins.Recorders.Common.Configuration;
using ZenteRix.Plugins.Recorders.Common.Configuration.Programmatic;
using ZenteRix.Plugins.Recorders.Common.Interface;
using Range = ZenteRix.Plugins.Recorders.Common.Configuration.Range;

internal class AdditionalConfiguration
{
    // the base channel id is the part of the map that this recorder is to use. 
    private uint channelId;
    private readonly ILogger logger;
    private readonly string connectionString;
    private readonly RecorderSession recorderSession;
    /// <summary>
    /// Keyed by channel identifier; ProcessConfiguration adds any missing entry and stores the
    /// channel id it assigned.
    /// </summary>
    public IDictionary<string, ChannelInfo> ChannelInfo { get; set; }

    public AdditionalConfiguration(ILogger logger, RecorderSession recorderSession, uint channelId, string connection)
    {
        this.logger = logger;
        // used with the Map and base channel
        this.channelId = channelId;
        connectionString = connection;
        this.recorderSession = recorderSession;
        // info added in files
        // looked up in the GenericDataHandler when the parameter is received
        ChannelInfo = new Dictionary<string, ChannelInfo>();
    }

    /// <summary>
    /// Must run at most once per instance: Dictionary.Add throws on a duplicate key, and the
    /// heartbeat entries would also collide if CreateHeartbeatConfiguration was already called on
    /// its own.
    /// </summary>
    public bool CreateSessionConfiguration()
    {
        var groupChannelDefinitions = new List<ChannelDefinition>
        {
            new(Properties.Resources.RunId, "Run Id", "Run Id", DataType.Int),
            new(Properties.Resources.RaceId, "Race Id", "Race Id", DataType.Int),
            new(Properties.Resources.RunType, "Run Type", "Run Type", DataType.Int),
            new(Properties.Resources.SeriesId, "Series Id", "Series Id", DataType.Int),
            new(Properties.Resources.VehicleId, "Vehicle Id", "Vehicle Id", DataType.STRING)
        };
        // These entries are preset before ProcessConfiguration runs so that its TryGetValue finds
        // them and reuses their "%d" format instead of creating a default ChannelInfo.
        ChannelInfo.Add(Properties.Resources.VehicleId, new ChannelInfo(string.Empty, "%d"));
        ChannelInfo.Add(Properties.Resources.SeriesId, new ChannelInfo(string.Empty, "%d"));
        ChannelInfo.Add(Properties.Resources.RunType, new ChannelInfo(string.Empty, "%d"));
        ChannelInfo.Add(Properties.Resources.RaceId, new ChannelInfo(string.Empty, "%d"));
        ChannelInfo.Add(Properties.Resources.RunId, new ChannelInfo(string.Empty, "%d"));
        // The && short-circuits, so the heartbeat group is only built when the session group was
        // stored successfully.
        return ProcessConfiguration(Properties.Resources.SessionGroup, groupChannelDefinitions) &&
               CreateHeartbeatConfiguration();
    }

    public bool CreateHeartbeatConfiguration()
    {
        var groupChannelDefinitions = new List<ChannelDefinition>
        {
            new(Properties.Resources.Flag, "Flag", "Flag", DataType.Int),
            new(Properties.Resources.Lap, "Current Lap", "Current Lap", DataType.STRING),
            new(Properties.Resources.LeaderLap, "Leader Lap", "Leader Lap",
                DataType.Int),
            new(Properties.Resources.ElapsedTime, "Elapsed Time", "Elapsed Time",
                DataType.Int),
            new(Properties.Resources.LapsRemaining, "Laps Remaining", "Laps Remaining", DataType.Int),
            new(Properties.Resources.TimeRemaining, "Time Remaining", "Time Remaining", DataType.STRING),
            new(Properties.Resources.TotalEntries, "Total Entries", "Total Entries", DataType.STRING),
            new(Properties.Resources.ActiveEntries, "Active Entries", "Active Entries", DataType.STRING)
        };
        // Preset for the same reason as the session entries; every heartbeat channel gets "%d"
        // even where its definition uses DataType.STRING.
        ChannelInfo.Add(Properties.Resources.TimeRemaining, new ChannelInfo(string.Empty, "%d"));
        ChannelInfo.Add(Properties.Resources.LapsRemaining, new ChannelInfo(string.Empty, "%d"));
        ChannelInfo.Add(Properties.Resources.ActiveEntries, new ChannelInfo(string.Empty, "%d"));
        ChannelInfo.Add(Properties.Resources.TotalEntries, new ChannelInfo(string.Empty, "%d"));
        ChannelInfo.Add(Properties.Resources.ElapsedTime, new ChannelInfo(string.Empty, "%d"));
        ChannelInfo.Add(Properties.Resources.LeaderLap, new ChannelInfo(string.Empty, "%d"));
        ChannelInfo.Add(Properties.Resources.Flag, new ChannelInfo(string.Empty, "%d"));
        ChannelInfo.Add(Properties.Resources.Lap, new ChannelInfo(string.Empty, "%d"));
        return ProcessConfiguration(Properties.Resources.HeartbeatGroup, groupChannelDefinitions);
    }

    /// <summary>
    /// A null list returns false without touching the database. An empty list still creates a
    /// configuration with no parameters.
    /// </summary>
    public bool ProcessNewParameters(IList<string> newParameters, uint id)
    {
        if (newParameters != null)
        {
            this.logger.Information($"Process New ELBETIA Parameters: {newParameters.Count}");
            var channelDataDetails = new List<ChannelDefinition>();
            foreach (var parameter in newParameters)
            {
                this.logger.Information($"Adding New ELBETIA Parameters: {parameter}");
                // The parameter text serves as identifier, name and description, so it is also the
                // ChannelInfo key.
                var channelDef = new ChannelDefinition(parameter, parameter, parameter, DataType.UInt);
                channelDataDetails.Add(channelDef);
            }

            // Suffixing the group with id keeps each batch of new parameters in its own group
            // name.
            return ProcessConfiguration($"{Properties.Resources.AdditionalGroup}_{id}", channelDataDetails);
        }

        return false;
    }

    private bool ProcessConfiguration(string group, IEnumerable<ChannelDefinition> channelDefinitions)
    {
        var processed = false;
        // The Guid makes every call produce a distinct configuration set name, even for the same
        // group.
        var configName = $"{Properties.Resources.ConfigurationName}_{Guid.NewGuid()}" + "_" + group;
        try
        {
            // Keeps the first id of this group, which is passed as the base id for the map. For
            // example, with channelId 100, the five session channels get 100–104 and the heartbeat
            // group then starts at 105.
            var completeChannelId = channelId;
            // create configuration to insert into the database
            var configurationProcess = new ConfigurationProcess(connectionString, configName, group);
            var groupParameters = new Dictionary<string, List<Parameter>>();
            foreach (var channelDef in channelDefinitions)
            {
                ChannelInfo channelInfo;
                if (!ChannelInfo.TryGetValue(channelDef.Identifier, out channelInfo))
                {
                    channelInfo = new ChannelInfo();
                    ChannelInfo.Add(channelDef.Identifier, channelInfo);
                }

                // A repeated identifier within one call makes this Add throw; the catch below
                // turns that into a false result.
                groupParameters.Add(channelDef.Identifier, new List<Parameter>
                {
                    new()
                    {
                        // Every parameter uses the same layout regardless of the definition's
                        // DataType: unsigned, 8 bits from bit 0, MSB first, full mask, 1 Hz,
                        // network source. Ranges run from 0 to the ChannelInfo maximum.
                        ByteOrder = ByteOrder.MsbFirst,
                        Conversion = BuildConversion(channelDef.Identifier),
                        Description = channelDef.Description,
                        Format = channelInfo.Format,
                        Mask = uint.MaxValue,
                        Name = channelDef.Name,
                        DataType = DataType.UInt,
                        DataSource = DataSource.NETWORK,
                        Frequency = 1.0f,
                        NumBits = 8,
                        StartBit = 0,
                        PhysicalRange = new Range {Min = 0, Max = channelInfo.Max},
                        Units = channelInfo.Units,
                        WarningRange = new Range {Min = 0, Max = channelInfo.Max}
                    }
                });
                // Ids are consumed in definition order; the field keeps advancing so the next
                // group continues after this one.
                channelInfo.ChannelId = channelId++;
                // Writes the entry back so the dictionary holds the updated id even if ChannelInfo
                // is a value type.
                ChannelInfo[channelDef.Identifier] = channelInfo;
            }

            // send map into database
            configurationProcess.AddConfigurationIntoDatabase(groupParameters, completeChannelId);
            // Runs only after the database insert returns, so the session switches to a
            // configuration set that has been stored.
            recorderSession.UseLoggingConfigurationSet(configName);
            processed = true;
        }
        catch (Exception e)
        {
            // Any exception is logged and swallowed; callers see only the false result.
            this.logger.Error(
                "Failed to process configuration file {0}. Please check the configuration file and restart the recorder. Error: {1}",
                configName, e.Message);
        }

        return processed;
    }

    /// <summary>
    /// Chooses the conversion by comparing the identifier with the literals below. Text conversions
    /// map raw values to labels by position; for example, RunType value 2 shows "Qualifying".
    /// Values outside the list fall back to "-". Any other identifier gets a rational conversion
    /// with fixed coefficients.
    /// </summary>
    private static IConversion BuildConversion(string parameterName)
    {
        return parameterName switch
        {
            "SeriesId" => new GenericConversion()
            {
                Name = $"{parameterName}_TextConversion",
                Formula = null,
                Type = ConversionType.Text,
                Values = new double[] {0, 1, 2, 3},
                StringValues = new[] {"-", "Cup", "NXS", "Trucks"},
                DefaultValue = "-"
            },
            "RunType" => new GenericConversion()
            {
                Name = $"{parameterName}_TextConversion",
                Formula = null,
                Type = ConversionType.Text,
                Values = new double[] {0, 1, 2, 3},
                StringValues = new[] {"-", "Practice", "Qualifying", "Race"},
                DefaultValue = "-"
            },
            "Flag" => new GenericConversion
            {
                Name = $"{parameterName}_TextConversion",
                Formula = null,
                Type = ConversionType.Text,
                Values = new double[] {0, 1, 2, 3, 4, 5, 6, 7, 8},
                StringValues = new[] {"-", "Green", "Yellow", "Red", "Checker", "-", "Stop", "-", "Warmup"},
                DefaultValue = "-"
            },
            _ => new GenericConversion
            {
                Name = $"{parameterName}_RationalConversion",
                Formula = null,
                StringValues = null,
                Type = ConversionType.Rational,
                Values = new double[] {0, 1, 0, 0, 0, 1}
            }
        };
    }
}
