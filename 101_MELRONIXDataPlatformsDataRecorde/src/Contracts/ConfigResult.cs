/*
 * Bundles the SQL Race configuration objects built for one configuration identifier: channels, an
 * application group, parameters, event and error definitions, parameter groups and conversions.
 * All three constructors end in the nine-argument one, which stores every argument as a readonly
 * field. The lists are held by reference, so their contents are whatever the caller passed and may
 * still change through the caller's copy.
 */
using System.Collections.Generic;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;
using PRIDETIX.SqlRace.Domain;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;

internal class ConfigResult
{
    public readonly IList<ErrorDefinitionDto> ErrorDefinitions;

    public readonly IList<Channel> Channels;

    public readonly ApplicationGroup AppGroup;

    public readonly IList<ParameterBase> Parameters;

    public readonly IList<EventDefinition> EventDefinitions;

    public readonly IList<ParameterGroup> ParameterGroups;

    public readonly IList<ConversionBase> ConversionBases;

    public readonly string ConfigurationId;

    /// <summary>
    /// True only through the identifier-only constructor or an explicit true passed to the
    /// nine-argument one.
    /// </summary>
    public readonly bool UseSQLRaceCache;

    /// <summary>
    /// Chains to the full constructor with useSQLRaceCache set to false.
    /// </summary>
    public ConfigResult(
        IList<Channel> channels,
        ApplicationGroup appGroup,
        IList<ParameterBase> parameters,
        IList<EventDefinition> eventDefinitions,
        IList<ErrorDefinitionDto> errorDefinitions,
        IList<ParameterGroup> parameterGroups,
        IList<ConversionBase> conversionBases,
        string configurationId) : this(channels, appGroup, parameters, eventDefinitions, errorDefinitions, parameterGroups, conversionBases, configurationId, false)
    {
    }

    public ConfigResult(
        IList<Channel> channels,
        ApplicationGroup appGroup,
        IList<ParameterBase> parameters,
        IList<EventDefinition> eventDefinitions,
        IList<ErrorDefinitionDto> errorDefinitions,
        IList<ParameterGroup> parameterGroups,
        IList<ConversionBase> conversionBases,
        string configurationId,
        bool useSQLRaceCache)
    {
        this.ErrorDefinitions = errorDefinitions;
        this.Channels = channels;
        this.AppGroup = appGroup;
        this.Parameters = parameters;
        this.EventDefinitions = eventDefinitions;
        this.ParameterGroups = parameterGroups;
        this.ConversionBases = conversionBases;
        this.ConfigurationId = configurationId;
        this.UseSQLRaceCache = useSQLRaceCache;
    }

    /// <summary>
    /// Fills every collection with a new empty list and uses an application group built from an
    /// empty string and an empty string list, so no field is null; it also sets UseSQLRaceCache to
    /// true.
    /// </summary>
    public ConfigResult(string configurationId) :
              this(new List<Channel>(), new ApplicationGroup(string.Empty, new List<string>()), new List<ParameterBase>(), new List<EventDefinition>(), new List<ErrorDefinitionDto>(), new List<ParameterGroup>(), new List<ConversionBase>(), configurationId, true)
    {
    }
}
