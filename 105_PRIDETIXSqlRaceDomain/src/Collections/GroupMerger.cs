/*
 * Merges application groups that the comparers treat as equal. The first instance seen is kept and
 * mutated: each later duplicate's subgroups are combined into it and merged in turn, level by
 * level, so matching nested groups also collapse into one. The order of the input decides which
 * instances survive.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Collections
{
	internal class GroupMerger
	{
        public static List<ApplicationGroup> MergeApplicationGroups(IEnumerable<ApplicationGroup> allGroups)
        {
            var mergedGroups = new Dictionary<ApplicationGroup, ApplicationGroup>(new ApplicationGroupEqualityComparer());

            foreach (var group in allGroups)
            {
                if (mergedGroups.ContainsKey(group))
                {
                    // The duplicate is not kept; only its parameter groups are folded into the
                    // first instance.
                    MergeParameterGroups(mergedGroups[group], group);
                }
                else
                {
                    mergedGroups.Add(group, group);
                }
            }

            return new List<ApplicationGroup>(mergedGroups.Values);
        }

        public static void MergeParameterGroups(ApplicationGroup existingGroup, ApplicationGroup group)
        {
            IEnumerable<ParameterGroup> allSubgroups = existingGroup.SubGroups.Concat(group.SubGroups);
            // Replaces the kept group's list with the merged result, so equal parameter groups
            // from both sources become one.
            existingGroup.InternalParameterGroups = MergeNodes(allSubgroups, new ParameterGroupEqualityComparer());
        }

        public static List<T> MergeNodes<T>(IEnumerable<T> nodesToMerge, IEqualityComparer<T> equalityComparer)
            where T : MergableSubGroups<T>
        {
            var mergedNodes = new Dictionary<T, T>(equalityComparer);
            foreach (var node in nodesToMerge)
            {
                if (mergedNodes.ContainsKey(node))
                {
                    var allSubgroups = mergedNodes[node].ConcatSubGroups(node.SubGroups);
                    // Recursing on the combined children merges deeper levels. Example: two equal
                    // nodes that each hold a child A end with one A holding both A's children.
                    mergedNodes[node].SetSubGroups(MergeNodes(allSubgroups, equalityComparer));
                }
                else
                {
                    mergedNodes.Add(node, node);
                }
            }
            return new List<T>(mergedNodes.Values);
        }
    }
}
