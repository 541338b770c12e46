/*
 * Builds a tree of SerParameterGroup that mirrors the parameter tree, with child groups and
 * parameters each ordered ordinally by identifier. Parameters are resolved through a shared
 * dictionary keyed by identifier, so a parameter that appears under several groups maps to one
 * SerParameter object. The constructor recurses, so every child subtree is complete before the
 * parent computes its counts and scroll start. The bottom-up traversal lists the groups of a
 * subtree in post-order: children before their parent.
 */
using SELNEVO.Configuration;
using SELNEVO.FFC.Protobuf;
using System.Collections.Generic;
using System.Linq;

namespace SELNEVO.FFC.ConfigSerializer.Ser
{
    internal sealed class SerParameter : ICommittedRecord
    {
        public SerParameter(Parameter parameter)
        {
            Parameter = parameter;
        }

        /// <summary>
        /// Unlike the other wrappers, this is settable; it stays 0 until something assigns it.
        /// </summary>
        public int ApplicationGroupIndex { get; set; }
        public string Name => Parameter.Name;
        public string Identifier => Parameter.Identifier;
        /// <summary>
        /// Removes the text from the last colon onward. For example, "P1:App" gives "P1", "A:B:C"
        /// gives "A:B", and an identifier with no colon is returned unchanged.
        /// </summary>
        public string IdentifierWithoutAppName
        {
            get
            {
                string id = Identifier;
                int colon = id.LastIndexOf(':');
                if (colon != -1) id = id.Substring(0, colon);
                return id;
            }
        }
        public ParameterType Type => Parameter.Type;
        public Parameter Parameter { get; }
        public RecordRef RecordRef { get; set; }
    }

    internal sealed class SerParameterGroup : ICommittedRecord
    {
        public SerParameterGroup(IParameterTreeGroup parameterGroup, Dictionary<string, SerParameter> uniqueParameters)
        {
            ParameterGroup = parameterGroup;

            ChildGroups = parameterGroup.GetChildParameterGroups().Select(g => new SerParameterGroup(g, uniqueParameters))
                .OrderBy(tg => tg.ParameterGroup.Identifier, System.StringComparer.Ordinal).ToList();
            // Every child parameter's identifier must already be a key in uniqueParameters; if one
            // is missing, the lookup throws KeyNotFoundException.
            Parameters = parameterGroup.GetChildParameters().Select(p => uniqueParameters[p.Identifier])
                .OrderBy(p => p.Identifier, System.StringComparer.Ordinal).ToList();

            // This is the first group in post-order among the descendants. For children A (which
            // has child A1) and B, the order is A1, A, B, so the start is A1. With no children it
            // is null.
            ChildSubtreeGroupsScrollStart = BottomUpChildSubtreeGroups().FirstOrDefault();
            // In the same example, A1 contributes 1, A contributes 1 + 1, and B contributes 1, for
            // 3 descendant groups. The parameter count covers descendants only and excludes this
            // group's own Parameters.
            ChildSubtreeGroupsCount = ChildGroups.Sum(g => g.ChildSubtreeGroupsCount + 1);
            ChildSubtreeParametersCount = ChildGroups.Sum(g => g.ChildSubtreeParametersCount + g.Parameters.Count);
        }

        public string Identifier => ParameterGroup.Identifier;
        public IParameterTreeGroup ParameterGroup { get; }
        public List<SerParameterGroup> ChildGroups { get; }
        public List<SerParameter> Parameters { get; }
        public int ChildSubtreeParametersCount { get; }
        public int ChildSubtreeGroupsCount { get; }
        public SerParameterGroup ChildSubtreeGroupsScrollStart { get; }

        public RecordRef RecordRef { get; set; }

        /// <summary>
        /// The enumeration is lazy and nests one iterator per tree level, so each item costs work
        /// proportional to its depth.
        /// </summary>
        public IEnumerable<SerParameterGroup> BottomUpSubtreeGroups()
        {
            foreach (var childSubtree in BottomUpChildSubtreeGroups())
            {
                yield return childSubtree;
            }
            yield return this;
        }

        public IEnumerable<SerParameterGroup> BottomUpChildSubtreeGroups()
        {
            return ChildGroups.SelectMany(s => s.BottomUpSubtreeGroups());
        }
    }
}
