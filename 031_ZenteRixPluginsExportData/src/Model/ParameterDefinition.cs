/*
 * Copies the descriptive fields of a platform parameter into a settable record whose identity is
 * its ParameterIdentifier alone. Equals, CompareTo and GetHashCode all look only at that string,
 * so two definitions with different names or units but the same identifier count as equal.
 * ToString returns the name instead.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Plugins.ExportData.Model
{
    [SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]
    internal class ParameterDefinition : IComparable
    {
        public ParameterDefinition()
        {
        }

        public ParameterDefinition(IParameter parameter)
        {
            ParameterDescription = parameter.Description;
            ParameterFormat = parameter.FormatString;
            ParameterUnits = parameter.Units;
            ParameterInterval = parameter.Interval;
            ParameterMax = parameter.Maximum;
            ParameterName = parameter.Name;
            ParameterIdentifier = parameter.Identifier;
            ParameterMin = parameter.Minimum;
            ParameterGroup = parameter.ApplicationName;
            // When the parameter has no group identifiers, the parameter's own identifier serves
            // as its group.
            GroupDefinition = parameter.GroupIdentifiers.FirstOrDefault() ?? parameter.Identifier;
        }

        public string GroupDefinition { get; set; }
        public string ParameterDescription { get; set; }
        public string ParameterFormat { get; set; }
        public string ParameterGroup { get; set; }
        public string DisplayName => ParameterName;
        public string ParameterIdentifier { get; set; }
        public double ParameterInterval { get; set; }
        public double ParameterMax { get; set; }
        public double ParameterMin { get; set; }
        public string ParameterName { get; set; }
        public string ParameterUnits { get; set; }

        public int CompareTo(object obj)
        {
            if (obj is ParameterDefinition)
            {
                // Ordinal comparison orders by character code, so "B" sorts before "a".
                return string.Compare(ParameterIdentifier, ((ParameterDefinition)obj).ParameterIdentifier, StringComparison.Ordinal);
            }
            // Any object that is not a ParameterDefinition, including null, sorts before this
            // instance.
            return 1;
        }

        public override bool Equals(object obj)
        {
            if (obj is ParameterDefinition == false)
            {
                return false;
            }

            return Equals((ParameterDefinition)obj);
        }

        /// <summary>
        /// Hashes the identifier alone, as equality does.
        /// </summary>
        public override int GetHashCode()
        {
            // The identifier is settable, so changing it on an instance held in a hash set or used
            // as a dictionary key leaves it stored under the old hash.
            return ParameterIdentifier != null ? ParameterIdentifier.GetHashCode() : 0;
        }

        public override string ToString()
        {
            return DisplayName;
        }

        protected bool Equals(ParameterDefinition other)
        {
            // string.Equals compares ordinally and treats two null identifiers as equal.
            return string.Equals(ParameterIdentifier, other.ParameterIdentifier);
        }
    }
}
