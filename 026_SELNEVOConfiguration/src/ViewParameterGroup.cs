using System;
using System.Linq;
using System.Collections.Generic;

namespace SELNEVO.Configuration
{
    internal class ViewParameterGroup : ParameterGroup
    {
        /// <summary>
        /// Given a collection of identical parameter groups, return one that represents all of their
        /// children. This is used by Application to group together non-root hierarchical parameter
        /// groups. Since the primary is just the first one in the list, the caller must choose wisely
        /// which group to place first.
        /// </summary>
        /// <param name="parameterGroups">Non-empty collection of parameter groups representing the same group</param>
        /// <returns></returns>
        public static ViewParameterGroup Of(ICollection<IParameterTreeGroup> parameterGroups)
        {
            if (parameterGroups == null)
            {
                throw new ArgumentNullException(nameof(parameterGroups));
            }

            // An empty collection yields null rather than a group, so callers must handle a null
            // result.
            if (parameterGroups.Count == 0)
            {
                return null;
            }

            // Children are merged across all groups on first access; duplicates under the group
            // comparer keep the first occurrence, so the primary's children win. PublicationOnly
            // lets racing threads each compute but all see one stored result.
            var lazyChildParameterGroups = new Lazy<IReadOnlyCollection<ParameterGroup>>(
                () => parameterGroups.SelectMany(g => g.GetChildParameterGroups())
                    .Distinct(EqualityComparers.ParameterGroup)
                    .ToList().AsReadOnly(),
                System.Threading.LazyThreadSafetyMode.PublicationOnly);

            // Same merge for parameters: two groups each holding parameters A and B, with one also
            // holding C, give A, B, C once each.
            var lazyChildParameters= new Lazy<IReadOnlyCollection<Parameter>>(
                () => parameterGroups.SelectMany(g => g.GetChildParameters())
                    .Distinct(EqualityComparers.Parameter)
                    .ToList().AsReadOnly(),
                System.Threading.LazyThreadSafetyMode.PublicationOnly);

            // Identity and description come only from the first group; the rest contribute
            // children alone.
            return new ViewParameterGroup(
                parameterGroups.First(), lazyChildParameterGroups, lazyChildParameters);
        }

        private readonly IParameterTreeGroup primary;

        private readonly Lazy<IReadOnlyCollection<ParameterGroup>> lazyChildParameterGroups;
        private readonly Lazy<IReadOnlyCollection<Parameter>> lazyChildParameters;

        private ViewParameterGroup(
            IParameterTreeGroup primary,
            Lazy<IReadOnlyCollection<ParameterGroup>> lazyChildParameterGroups,
            Lazy<IReadOnlyCollection<Parameter>> lazyChildParameters)
        {
            this.primary = primary;
            this.lazyChildParameterGroups = lazyChildParameterGroups;
            this.lazyChildParameters = lazyChildParameters;
        }

        public override string Identifier => primary.Identifier;

        public override string Description => primary.Description;

        public override IReadOnlyCollection<ParameterGroup> GetChildParameterGroups()
        {
            return lazyChildParameterGroups.Value;
        }

        public override IReadOnlyCollection<Parameter> GetChildParameters()
        {
            return lazyChildParameters.Value;
        }
    }
}
