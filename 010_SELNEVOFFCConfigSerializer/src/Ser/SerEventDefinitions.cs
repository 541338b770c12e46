/*
 * Groups event definitions by application name, orders the groups ordinally, and stamps each
 * wrapper with its group's index. Within a group, events are ordered by numeric Id. Enumeration
 * flattens the groups in order, and Count sums the group sizes on each call.
 */
using SELNEVO.Configuration;
using SELNEVO.FFC.Protobuf;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SELNEVO.FFC.ConfigSerializer.Ser
{
    internal sealed class SerEventDefinition : IComparable<SerEventDefinition>, ICommittedRecord
    {
        public SerEventDefinition(int applicationGroupIndex, EventDefinition eventDefinition)
        {
            ApplicationGroupIndex = applicationGroupIndex;
            EventDefinition = eventDefinition;
        }

        public int ApplicationGroupIndex { get; }
        public int Id => EventDefinition.Id;
        /// <summary>
        /// Formats the id as upper-case hex padded to at least four digits. For example, 255
        /// becomes "00FF" and 70000 becomes "11170".
        /// </summary>
        public string HexId => Id.ToString("X4");
        /// <summary>
        /// For example, id 255 in application "App" gives "00FF:App".
        /// </summary>
        public string QualifiedId => HexId + ":" + EventDefinition.ApplicationName;
        public string IdCode => EventDefinition.IdCode;
        public EventDefinition EventDefinition { get; }
        public RecordRef RecordRef { get; set; }

        public int CompareTo(SerEventDefinition other)
        {
            // Compares application names with the culture-aware invariant comparer, while the
            // groups are ordered ordinally, so the two orders can differ for mixed-case names.
            int appComp = StringComparer.InvariantCulture.Compare(EventDefinition.ApplicationName, other.EventDefinition.ApplicationName);
            if (appComp != 0) return appComp;

            // The sign of the difference gives the order; for example, ids 3 and 5 give -2, which
            // puts 3 first.
            return EventDefinition.Id - other.EventDefinition.Id;
        }
    }

    internal sealed class SerEventDefinitions : IEnumerable<SerEventDefinition>
    {
        public SerEventDefinitions(SELNEVO.Configuration.Configuration configuration)
        {
            {
                var eventDefinitions = configuration.GetEventDefinitions();

                ApplicationGroups = eventDefinitions
                    .ToLookup(e => e.ApplicationName)
                    .OrderBy(g => g.Key, StringComparer.Ordinal)
                    .Select((g, index) => new ApplicationGroup()
                    {
                        ApplicationName = g.Key,
                        AllEventDefinitions = g.Select(e => new SerEventDefinition(index, e)).OrderBy(e => e.Id).ToList().AsReadOnly()
                    })
                    .ToList()
                    .AsReadOnly();
            }
        }

        public struct ApplicationGroup
        {
            public string ApplicationName;
            public IReadOnlyCollection<SerEventDefinition> AllEventDefinitions;

            public int Count => AllEventDefinitions.Count;
        }

        public bool IsEmpty => ApplicationGroups.Count == 0;
        public int Count => ApplicationGroups.Sum(a => a.Count);

        public IReadOnlyCollection<ApplicationGroup> ApplicationGroups { get; }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public IEnumerator<SerEventDefinition> GetEnumerator() => ApplicationGroups.SelectMany(a => a.AllEventDefinitions).GetEnumerator();
    }
}
