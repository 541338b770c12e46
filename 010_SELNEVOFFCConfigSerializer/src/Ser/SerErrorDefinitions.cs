/*
 * Groups error definitions by application name, orders the groups ordinally, and stamps each
 * wrapped definition with its group's index. Within a group, definitions are ordered by Group and
 * then by Name, both ordinally. CompareTo uses the same two keys and comparer, so it agrees with
 * the in-group order. Enumeration flattens the groups in order.
 */
using SELNEVO.Configuration;
using SELNEVO.FFC.Protobuf;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SELNEVO.FFC.ConfigSerializer.Ser
{
    internal sealed class SerErrorDefinition : IComparable<SerErrorDefinition>, ICommittedRecord
    {
        public SerErrorDefinition(int applicationGroupIndex, ErrorDefinition errorDefinition)
        {
            ApplicationGroupIndex = applicationGroupIndex;
            ErrorDefinition = errorDefinition;
        }

        public string Group => ErrorDefinition.Group;
        public string Name => ErrorDefinition.Name;
        public int ApplicationGroupIndex { get; }
        /// <summary>
        /// Yields the logged identifier and then the current identifier, skipping either one when
        /// it is null. It therefore produces zero, one or two items, and it is re-evaluated on each
        /// enumeration.
        /// </summary>
        public IEnumerable<string> ParameterIdentifiers
        {
            get
            {
                if (ErrorDefinition.LoggedErrorIdentifier != null)
                {
                    yield return ErrorDefinition.LoggedErrorIdentifier;
                }
                if (ErrorDefinition.CurrentErrorIdentifier != null)
                {
                    yield return ErrorDefinition.CurrentErrorIdentifier;
                }
            }
        }

        public ErrorDefinition ErrorDefinition { get; }
        public RecordRef RecordRef { get; set; }

        public int CompareTo(SerErrorDefinition other)
        {
            int groupComp = StringComparer.Ordinal.Compare(Group, other.Group);
            if (groupComp != 0) return groupComp;

            return StringComparer.Ordinal.Compare(Name, other.Name);
        }
    }

    internal sealed class SerErrorDefinitions : IEnumerable<SerErrorDefinition>
    {
        public SerErrorDefinitions(SELNEVO.Configuration.Configuration configuration)
        {
            {
                var errorDefinitions = configuration.GetErrorDefinitions();

                // ToLookup accepts a null ApplicationName as a key, and the ordinal comparer sorts
                // null before any string. The index passed to each group is its position in this
                // ordinal order.
                ApplicationGroups = errorDefinitions
                    .ToLookup(e => e.ApplicationName)
                    .OrderBy(g => g.Key, StringComparer.Ordinal)
                    .Select((g, index) => new ApplicationGroup
                    {
                        ApplicationName = g.Key,
                        AllErrorDefinitions = g.Select(e => new SerErrorDefinition(index, e)).OrderBy(e => e.Group, StringComparer.Ordinal).ThenBy(e => e.Name, StringComparer.Ordinal).ToList().AsReadOnly()
                    })
                    .OrderBy(g => g.ApplicationName, StringComparer.Ordinal)
                    .ToList()
                    .AsReadOnly();
            }
        }

        /// <summary>
        /// Copies of this struct share one read-only list of definitions.
        /// </summary>
        public struct ApplicationGroup
        {
            public string ApplicationName;
            public IReadOnlyCollection<SerErrorDefinition> AllErrorDefinitions;

            public int Count => AllErrorDefinitions.Count;
        }

        public bool IsEmpty => ApplicationGroups.Count == 0;
        public int Count => ApplicationGroups.Sum(a => a.Count);

        public IReadOnlyCollection<ApplicationGroup> ApplicationGroups { get; }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public IEnumerator<SerErrorDefinition> GetEnumerator() => ApplicationGroups.SelectMany(a => a.AllErrorDefinitions).GetEnumerator();
    }
}
