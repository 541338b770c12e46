/*
 * Groups conversions by application name and orders the groups ordinally by that name. Within each
 * group, conversions are split into rational, table, text and formula lists, and each list is
 * ordered ordinally by conversion name. Every SerConversion carries the index of its group.
 * Enumeration walks the groups in order, and within each group it walks the four lists in that
 * fixed kind order. Count adds up the group counts; IsEmpty is true only when there are no
 * conversions and therefore no groups.
 */
using SELNEVO.Configuration;
using SELNEVO.FFC.Protobuf;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SELNEVO.FFC.ConfigSerializer.Ser
{
    internal sealed class SerConversion : IComparable<SerConversion>, ICommittedRecord
    {
        public SerConversion(int applicationGroupIndex, Conversion conversion)
        {
            ApplicationGroupIndex = applicationGroupIndex;
            Conversion = conversion;
        }

        public int ApplicationGroupIndex { get; }
        public string Name => Conversion.Name;
        public Conversion Conversion { get; }
        public RecordRef RecordRef { get; set; }

        /// <summary>
        /// Uses culture-aware invariant comparison, which can order names differently from the
        /// ordinal sort used when the groups are built. For example, ordinal puts "B" before "a",
        /// while invariant puts "a" before "B".
        /// </summary>
        public int CompareTo(SerConversion other)
        {
            return StringComparer.InvariantCulture.Compare(Conversion.Name, other.Conversion.Name);
        }
    }

    internal sealed class SerConversions : IEnumerable<SerConversion>
    {
        public SerConversions(SELNEVO.Configuration.Configuration configuration)
        {
            {
                var conversions = configuration.GetConversions();
                // The total number of conversions across all applications. It is used only as the
                // starting capacity of each group's rational list.
                int count = conversions.Count;

                // The index handed to each group is its position after sorting keys ordinally,
                // so it matches the group's position in the final ordinal sort.
                ApplicationGroups =
                    conversions
                    .GroupBy(c => c.ApplicationName)
                    .OrderBy(g => g.Key, StringComparer.Ordinal)
                    .Select((g, index) => MakeApplicationGroup(index, g.Key, count, g))
                    .OrderBy(g => g.ApplicationName, StringComparer.Ordinal)
                    .ToList()
                    .AsReadOnly();
            }
        }

        /// <summary>
        /// A struct whose fields are references to read-only lists, so copies of a group share the
        /// same lists.
        /// </summary>
        public struct ApplicationGroup
        {
            public string ApplicationName;
            public IReadOnlyCollection<SerConversion> RationalConversions;
            public IReadOnlyCollection<SerConversion> TableConversions;
            public IReadOnlyCollection<SerConversion> TextConversions;
            public IReadOnlyCollection<SerConversion> FormulaConversions;

            /// <summary>
            /// For example, 2 rational, 0 table, 1 text and 3 formula conversions give a Count of
            /// 6.
            /// </summary>
            public int Count => RationalConversions.Count + TableConversions.Count + TextConversions.Count + FormulaConversions.Count;
            public IEnumerable<SerConversion> AllConversions => RationalConversions.Concat(TableConversions).Concat(TextConversions).Concat(FormulaConversions);
        }

        /// <summary>
        /// Sorting before the split keeps each kind list in ordinal name order. The group index is
        /// stamped on every wrapper so that each record can refer back to its application group.
        /// </summary>
        private static ApplicationGroup MakeApplicationGroup(int applicationGroupIndex, string applicationName, int maxConversions, IEnumerable<Conversion> conversions)
        {
            var rationalConversions = new List<SerConversion>(maxConversions);
            var tableConversions = new List<SerConversion>();
            var textConversions = new List<SerConversion>();
            var formulaConversions = new List<SerConversion>();
            foreach (var conversion in conversions.OrderBy(c => c.Name, StringComparer.Ordinal))
            {
                var serConversion = new SerConversion(applicationGroupIndex, conversion);
                // Checks the kinds in a fixed order, so a type matching more than one check lands
                // in the first matching list.
                if (conversion is RationalConversion)
                {
                    rationalConversions.Add(serConversion);
                }
                else if (conversion is TableConversion)
                {
                    tableConversions.Add(serConversion);
                }
                else if (conversion is TextConversion)
                {
                    textConversions.Add(serConversion);
                }
                else if (conversion is FormulaConversion)
                {
                    formulaConversions.Add(serConversion);
                }
                else
                {
                    // Any other Conversion subtype throws, which aborts the whole SerConversions
                    // constructor.
                    throw new NotImplementedException();
                }
            }

            return new ApplicationGroup
            {
                ApplicationName = applicationName,
                RationalConversions = rationalConversions.AsReadOnly(),
                TableConversions = tableConversions.AsReadOnly(),
                TextConversions = textConversions.AsReadOnly(),
                FormulaConversions = formulaConversions.AsReadOnly()
            };
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// The flattened order is group order first, then rational, table, text and formula within
        /// each group. It is rebuilt on every enumeration.
        /// </summary>
        public IEnumerator<SerConversion> GetEnumerator() => ApplicationGroups.SelectMany(a => a.AllConversions).GetEnumerator();

        public bool IsEmpty => ApplicationGroups.Count == 0;
        /// <summary>
        /// Computed on every call by summing the four list counts of every group.
        /// </summary>
        public int Count => ApplicationGroups.Sum(a => a.Count);

        public IReadOnlyCollection<ApplicationGroup> ApplicationGroups { get; }
    }
}
