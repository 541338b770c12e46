/*
 * Walks and builds trees of parameter groups. GetAllGroups and GetAllGroupIdentifiers flatten a
 * tree depth-first, putting each parent before its descendants and leaving out the starting group.
 * The ConstructTreeStructure methods go the other way. Starting from a root, they look up each
 * SubGroupIdentifiers entry in a dictionary of all groups and recurse into each child they find.
 * They then replace the group's subgroups with the found ones, so identifiers with no dictionary
 * entry are dropped.
 */
using PRIDETIX.SqlRace.Common;


namespace PRIDETIX.SqlRace.Domain.Extensions;

internal static class GroupExtensions
{
    public static IEnumerable<ParameterGroup> GetAllGroups(this ParameterGroup parentGroup)
    {
        var result = new List<ParameterGroup>();
        foreach (var group in parentGroup.SubGroups)
        {
            result.Add(group);
            result.AddRange(GetAllGroups(group));
        }

        return result;
    }

    public static IEnumerable<string> GetAllGroupIdentifiers(this ParameterGroup parentGroup)
    {
        var result = new List<string>();
        foreach (var group in parentGroup.SubGroups)
        {
            result.Add(group.Identifier);
            result.AddRange(GetAllGroupIdentifiers(group));
        }

        return result;
    }

    /// <summary>
    /// Example: the root lists A and B but the dictionary holds only A, so the root ends with
    /// subgroups [A], and A's own identifiers are resolved the same way.
    /// </summary>
    public static void ConstructTreeStructure(this ParameterGroup rootGroup, IDictionary<string, ParameterGroup> allGroups)
    {
        var collectedSubGroups = new List<ParameterGroup>();
        foreach (var subGroupIdentifier in rootGroup.SubGroupIdentifiers)
        {
            if (allGroups.TryGetValue(subGroupIdentifier, out var subGroup))
            {
                collectedSubGroups.Add(subGroup);
                ConstructTreeStructure(subGroup, allGroups);
            }
        }
        rootGroup.SetSubGroups(collectedSubGroups);
    }

    /// <summary>
    /// Like ConstructTreeStructure, but adds each resolved identifier to rootedParameterGroups. An
    /// exception from one child is caught and logged, so the remaining siblings are still
    /// processed. A child whose recursion failed stays in the list, because it is added before the
    /// recursive call.
    /// </summary>
    public static void ConstructTreeStructure2(
        this ParameterGroup rootGroup,
        IDictionary<string, ParameterGroup> allGroups,
        ref HashSet<string> rootedParameterGroups,
        ref HashSet<string> missingParameterGroups)
    {
        var collectedSubGroups = new List<ParameterGroup>();
        foreach (var subGroupIdentifier in rootGroup.SubGroupIdentifiers)
        {
            try
            {
                if (allGroups.TryGetValue(subGroupIdentifier, out var subGroup))
                {
                    rootedParameterGroups.Add(subGroupIdentifier);
                    collectedSubGroups.Add(subGroup);
                    ConstructTreeStructure2(subGroup, allGroups, ref rootedParameterGroups, ref missingParameterGroups);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        rootGroup.SetSubGroups(collectedSubGroups);
    }

    public static void ConstructTreeStructureDiscardMissingChildren(this ParameterGroup rootGroup, IDictionary<string, ParameterGroup> allGroups)
    {
        var collectedSubGroups = new List<ParameterGroup>();
        foreach (var subGroupIdentifier in rootGroup.SubGroupIdentifiers)
        {
            if (allGroups.TryGetValue(subGroupIdentifier, out var subGroup))
            {
                collectedSubGroups.Add(subGroup);
                ConstructTreeStructureDiscardMissingChildren(subGroup, allGroups);
            }
        }

        rootGroup.SetSubGroups(collectedSubGroups);
    }
}
