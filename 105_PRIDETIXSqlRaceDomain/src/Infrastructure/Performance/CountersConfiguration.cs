/*
 * Collects counter configuration in memory: application groups, parameter groups, parameters,
 * channels, conversions, and a map from a context name to channel ids. Groups are keyed by
 * identifier. A repeated identifier merges sub-group identifiers into the group already stored,
 * while parameters, channels and conversions are simply appended. The properties expose the live
 * collections, and ToString summarises names and counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
	internal class CountersConfiguration
	{
		private readonly List<ParameterBase> allParameters;
		private readonly Dictionary<string, ParameterGroup> allParameterGroups;
		/// <summary>
		/// Plain lists keep insertion order and accept duplicates.
		/// </summary>
		private readonly List<IChannel> allChannels;
		private readonly Dictionary<string, ApplicationGroup> allApplicationGroups;
		private readonly List<ConversionBase> allConversions;

		private Dictionary<string, List<uint>> channelIdsForGroup;

		public CountersConfiguration()
		{
			allApplicationGroups = new Dictionary<string, ApplicationGroup>();
			allParameterGroups = new Dictionary<string, ParameterGroup>();
			allParameters = new List<ParameterBase>();
			allChannels = new List<IChannel>();
			allConversions = new List<ConversionBase>();
			channelIdsForGroup = new Dictionary<string, List<uint>>();
		}

		/// <summary>
		/// Returns the live dictionary, not a copy. Callers can change it directly, which bypasses
		/// AddChannelIdsForGroup.
		/// </summary>
		public Dictionary<string, List<uint>> ChannelIdsForGroup => channelIdsForGroup;

		public IEnumerable<ParameterBase> Parameters => allParameters;

		/// <summary>
		/// Dictionary value order is not guaranteed to match the order groups were added.
		/// </summary>
		public IEnumerable<ApplicationGroup> ApplicationGroups => allApplicationGroups.Values;

		public IEnumerable<ParameterGroup> ParameterGroups => allParameterGroups.Values;

		public IEnumerable<ConversionBase> Conversions => allConversions;
		public IEnumerable<IChannel> Channels => allChannels;

		public void AddParameterGroups(List<ParameterGroup> parameterGroups)
		{
			foreach (var parameterGroup in parameterGroups)
			{
				AddGroup(allParameterGroups, parameterGroup);
			}
		}

		public void AddGroup(ApplicationGroup applicationGroup)
		{
			AddGroup(allApplicationGroups, applicationGroup);
		}

		/// <summary>
		/// The constraint requires ApplicationGroup to derive from ParameterGroup, so one method
		/// serves both dictionaries. Example: adding group "A" with sub-groups [x], then another
		/// "A" with [y], keeps the first instance and merges [y] into it. The second instance
		/// itself is discarded.
		/// </summary>
		private void AddGroup<T>(Dictionary<string, T> groups, T group) where T : ParameterGroup
		{
			T existingParameterGroup;
			var isMerged = groups.TryGetValue(group.Identifier, out existingParameterGroup);

			if (isMerged)
			{
				// Only sub-group identifiers are merged. No other property of the incoming group
				// is copied onto the stored one.
				existingParameterGroup.MergeSubGroupIdentifiers(group.SubGroupIdentifiers);
				return;
			}

			groups.Add(group.Identifier, group);
		}

		public void AddChannel(IChannel channel)
		{
			allChannels.Add(channel);
		}

		/// <summary>
		/// Only RationalConversion is accepted, although the list is typed as ConversionBase.
		/// </summary>
		public void AddConversion(RationalConversion conversion)
		{
			allConversions.Add(conversion);
		}

		/// <summary>
		/// Only Parameter is accepted, although the list stores ParameterBase.
		/// </summary>
		public void AddParameter(Parameter parameter)
		{
			allParameters.Add(parameter);
		}

		public override string ToString()
		{
			var sb = new StringBuilder();
			// Example: with contexts "A" and "B", this prints "CounterGroups: A, B" followed by
			// the five collection sizes.
			sb.AppendFormat("CounterGroups: {0}", string.Join(", ", ChannelIdsForGroup.Keys.ToArray()));
			sb.AppendFormat("   ApplicationGroups: {0}, ParameterGroups: {1}, Parameters: {2}, Channels: {3}, Conversions: {4}",
				allApplicationGroups.Count, allParameterGroups.Count, allParameters.Count, allChannels.Count, allConversions.Count);
			return sb.ToString();
		}

		public void AddChannelIdsForGroup(string context, List<uint> channelIds)
		{
			// Dictionary.Add throws ArgumentException for a context already present, unlike
			// groups, which merge.
			channelIdsForGroup.Add(context, channelIds);
		}
	}
}
