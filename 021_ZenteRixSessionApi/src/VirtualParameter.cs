/*
 * Holds the definition of a virtual parameter: its identifier, name, description, format, formula,
 * conversion identifier, sub-groups, ranges and offset. The constructor checks every reference
 * argument, then stores them in properties that nothing else assigns. Equality is by value:
 * strings are compared ordinally, ranges through their own Equals, sub-groups in order, and the
 * offset within a tolerance. The hash code combines the same fields, except the offset, so that
 * equal instances always hash alike. The session reader interface exposes these objects as a list
 * and keyed by identifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenteRixSessionApi
{
    public class VirtualParameter
    {
        /// <summary>
        /// This is the offset tolerance used in Equals. Offsets 1.0 and 1.0005 compare equal, while
        /// 1.0 and 1.002 do not.
        /// </summary>
        private const double Epsilon = 0.001;

        public VirtualParameter(string identifier, string name, string description, string format, string formula, 
            string conversionId, IEnumerable<string> subGroups, Range physicalRange, Range warningRange, double offset)
        {
            // Identifier, name, formula and conversionId must be non-empty, while the other
            // reference arguments need only be non-null. The first failing argument is the one
            // reported.
            if (string.IsNullOrEmpty(identifier))
            {
                throw new ArgumentNullException("identifier", "identifier cannot be null or empty");
            }
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name", "name cannot be null or empty");
            }
            if (description == null)
            {
                throw new ArgumentNullException("description", "description cannot be null, but can be empty");
            }
            if (format == null)
            {
                throw new ArgumentNullException("format", "format cannot be null");
            }
            if (string.IsNullOrEmpty(formula))
            {
                throw new ArgumentNullException("formula", "formula cannot be null or empty");
            }
            if (string.IsNullOrEmpty(conversionId))
            {
                throw new ArgumentNullException("conversionId", "conversion identifier cannot be null or empty");
            }
            if (subGroups == null)
            {
                throw new ArgumentNullException("subGroups", "subGroups cannot be null, but can be empty");
            }
            if (physicalRange == null)
            {
                throw new ArgumentNullException("physicalRange", "physicalRange cannot be null");
            }
            if (warningRange == null)
            {
                throw new ArgumentNullException("warningRange", "warningRange cannot be null");
            }
           
            Identifier = identifier;
            Name = name;
            Description = description;
            Format = format;
            Formula = formula;
            ConversionId = conversionId;
            // The sub-groups are copied into a new list and wrapped read-only. Later changes to
            // the caller's sequence do not show here, and SubGroups cannot be used to modify the
            // list.
            SubGroups = new List<string>(subGroups).AsReadOnly();
            PhysicalRange = physicalRange;
            WarningRange = warningRange;
            Offset = offset;
        }

        public string Identifier { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public string Format { get; private set; }
        public string Formula { get; private set; }
        public string ConversionId { get; private set; }
        public IReadOnlyList<string> SubGroups { get; private set; }
        public Range PhysicalRange { get; private set; }
        public Range WarningRange { get; private set; }
        public double Offset { get; private set; }

        /// <summary>
        /// Sub-groups are compared in order, so ["A","B"] does not equal ["B","A"].
        /// </summary>
        private bool Equals(VirtualParameter other)
        {
            return string.Equals(Identifier, other.Identifier) &&
                   string.Equals(Name, other.Name) &&
                   string.Equals(Description, other.Description) &&
                   string.Equals(Format, other.Format) &&
                   string.Equals(Formula, other.Formula) &&
                   string.Equals(ConversionId, other.ConversionId) &&
                   PhysicalRange.Equals(other.PhysicalRange) &&
                   WarningRange.Equals(other.WarningRange) &&
                   SubGroups.SequenceEqual(other.SubGroups) &&
                   Math.Abs(Offset - other.Offset) <= Epsilon;
        }

        /// <summary>
        /// The null and same-reference tests short-circuit the field comparison. Because the class
        /// is not sealed, the is test also accepts subclasses.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is VirtualParameter && Equals((VirtualParameter)obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiplications wrap on overflow instead of throwing in a checked
            // build.
            unchecked
            {
                var hashCode = Identifier.GetHashCode();
                hashCode = (hashCode * 397) ^ Name.GetHashCode();
                hashCode = (hashCode * 397) ^ Description.GetHashCode();
                hashCode = (hashCode * 397) ^ Format.GetHashCode();
                hashCode = (hashCode * 397) ^ Formula.GetHashCode();
                hashCode = (hashCode * 397) ^ ConversionId.GetHashCode();
                // Sub-groups are XORed in without the multiplier, so their order does not change
                // the hash. A repeated pair such as ["A","A"] cancels out.
                hashCode = SubGroups.Aggregate(hashCode, (aggr, sg) => aggr ^ sg.GetHashCode());
                hashCode = (hashCode * 397) ^ PhysicalRange.GetHashCode();
                hashCode = (hashCode * 397) ^ WarningRange.GetHashCode();
                // Offset is left out: Equals compares it within Epsilon, so equal instances may differ in it.
                return hashCode;
            }
        }

        public static bool operator ==(VirtualParameter left, VirtualParameter right)
        {
            // This calls the static object.Equals. Two nulls give true, a single null gives false,
            // and otherwise the override above decides.
            return Equals(left, right);
        }

        public static bool operator !=(VirtualParameter left, VirtualParameter right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            string sgAsString = string.Join(", ", SubGroups);
            // The doubled braces print literal braces around each range, as in "PhysicalRange:
            // {...}".
            return string.Format("Identifier: {0}, Name: {1}, Description: {2}, Format: {3}, Formula: {4}, ConversionId: {5}, SubGroups: [{6}], PhysicalRange: {{{7}}}, WarningRange: {{{8}}}, Offset: [{9}]",
                Identifier, Name, Description, Format, Formula, ConversionId, sgAsString, PhysicalRange, WarningRange, Offset);
        }
    }
}
