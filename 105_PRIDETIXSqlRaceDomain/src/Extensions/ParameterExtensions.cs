/*
 * Works out which channel and group links a batch of parameters brings. A link pairs a parameter
 * identifier with a channel id or a group identifier. DetermineParameterChanges indexes the
 * current parameters by identifier. An incoming parameter with a new identifier contributes all
 * its links, while one that matches contributes only the links the current one lacks. Links that
 * disappear are not reported.
 */
namespace PRIDETIX.SqlRace.Domain.Extensions;

internal static class ParameterExtensions
{
    /// <summary>
    /// Channel ids are read only when ParameterType and the runtime class agree (Parameter or
    /// ScalarParameter); any other type, or a mismatch, gives an empty list.
    /// </summary>
    public static IEnumerable<KeyValuePair<string, uint>> GetChannelMappings(this ParameterBase parameter)
    {
        switch (parameter.ParameterType)
        {
            case SqlRace.Enumerators.ParameterType.Parameter:
                if (parameter is Parameter designedParameter)
                    return designedParameter.ChannelIds.Select(x => new KeyValuePair<string, uint>(parameter.Identifier, x));
                break;

            case SqlRace.Enumerators.ParameterType.ScalarParameter:
                if (parameter is ScalarParameter calculatedParameter)
                    return calculatedParameter.ChannelIds.Select(x => new KeyValuePair<string, uint>(parameter.Identifier, x));
                break;

            default:
                break;
        }

        return new List<KeyValuePair<string, uint>>();
    }

    /// <summary>
    /// Both parameters must be Parameter, or both ScalarParameter, or the result is empty. Except
    /// keeps the new parameter's ids that the existing one lacks, without duplicates: new {2,3,3}
    /// against existing {1,2} gives one pair, with 3.
    /// </summary>
    public static IEnumerable<KeyValuePair<string, uint>> GetAdditionalChannelMappings(this ParameterBase newParameter, ParameterBase existingParameter)
    {
        var idsToAdd = new List<uint>();
        switch (newParameter)
        {
            case Parameter newDesignedParameter when existingParameter is Parameter newCalculatedParameter:
                idsToAdd.AddRange(newDesignedParameter.ChannelIds.Except(newCalculatedParameter.ChannelIds));
                // Pairs use existingParameter.Identifier, which equals the incoming identifier
                // when called from DetermineParameterChanges.
                return idsToAdd.Select(x => new KeyValuePair<string, uint>(existingParameter.Identifier, x));
            case ScalarParameter newScalarParameter when existingParameter is ScalarParameter newExistingParameter:
                idsToAdd.AddRange(newScalarParameter.ChannelIds.Except(newExistingParameter.ChannelIds));
                return idsToAdd.Select(x => new KeyValuePair<string, uint>(existingParameter.Identifier, x));
            default:
                break;
        }
        return new List<KeyValuePair<string, uint>>();

    }

    public static IEnumerable<KeyValuePair<string, string>> GetGroupMappings(this ParameterBase parameter)
    {
        return parameter.GroupIdentifiers.Select(x => new KeyValuePair<string, string>(parameter.Identifier, x));
    }

    /// <summary>
    /// The same set difference, for group identifiers, with no type check.
    /// </summary>
    public static IEnumerable<KeyValuePair<string, string>> GetAdditionalGroupMappings(this ParameterBase newParameter, ParameterBase existingParameter)
    {
        List<string> groupsToAdd = new();
        groupsToAdd.AddRange(newParameter.GroupIdentifiers.Except(existingParameter.GroupIdentifiers));
        return groupsToAdd.Select(x => new KeyValuePair<string, string>(existingParameter.Identifier, x));
    }

    public static void DetermineParameterChanges(
        this IEnumerable<ParameterBase> parameters,
        IEnumerable<ParameterBase> parametersToAdd,
        out List<ParameterBase> newParameters,
        out List<ParameterBase> modifiedParameters,
        out List<KeyValuePair<string, uint>> newChannelMappings,
        out List<KeyValuePair<string, string>> newGroupMappings)
    {
        modifiedParameters = new List<ParameterBase>();
        newParameters = new List<ParameterBase>();
        newGroupMappings = new List<KeyValuePair<string, string>>();
        newChannelMappings = new List<KeyValuePair<string, uint>>();

        // ToDictionary throws if two current parameters share an identifier. Duplicates in
        // parametersToAdd are each compared only with the current set, so two unknown ones with
        // the same identifier both land in newParameters.
        var existingParameters = parameters.ToDictionary(x => x.Identifier, y => y);

        foreach (var newParameter in parametersToAdd)
        {
            if (existingParameters.TryGetValue(newParameter.Identifier, out var existingParameter))
            {
                // The incoming object, not the existing one, is reported as modified. Example:
                // existing P on channels {1,2} and incoming P on {2,3} make P modified, with (P,3)
                // as the only new channel link.
                modifiedParameters.Add(newParameter);
                newChannelMappings.AddRange(newParameter.GetAdditionalChannelMappings(existingParameter));
                newGroupMappings.AddRange(newParameter.GetAdditionalGroupMappings(existingParameter));
            }
            else
            {
                newParameters.Add(newParameter);
                newChannelMappings.AddRange(newParameter.GetChannelMappings());
                newGroupMappings.AddRange(newParameter.GetGroupMappings());
            }
        }
    }

    /// <summary>
    /// Same classification, but only the new links are returned.
    /// </summary>
    public static void DetermineParameterChanges(
        this IEnumerable<ParameterBase> parameters,
        IEnumerable<ParameterBase> parametersToAdd,
        out List<KeyValuePair<string, uint>> newChannelMappings,
        out List<KeyValuePair<string, string>> newGroupMappings)
    {
        newGroupMappings = new List<KeyValuePair<string, string>>();
        newChannelMappings = new List<KeyValuePair<string, uint>>();

        var existingParameters = parameters.ToDictionary(x => x.Identifier, y => y);

        foreach (var newParameter in parametersToAdd)
        {
            if (existingParameters.TryGetValue(newParameter.Identifier, out var existingParameter))
            {
                newChannelMappings.AddRange(newParameter.GetAdditionalChannelMappings(existingParameter));
                newGroupMappings.AddRange(newParameter.GetAdditionalGroupMappings(existingParameter));
            }
            else
            {
                newChannelMappings.AddRange(newParameter.GetChannelMappings());
                newGroupMappings.AddRange(newParameter.GetGroupMappings());
            }
        }
    }
}
