/*
 * Turns a configuration into serialization-time parameter data, grouped per application. The
 * constructor wraps each configuration parameter once, keyed by identifier. It then builds a root
 * parameter group per application and assembles one ApplicationGroup per application, sorted by
 * name. Each ApplicationGroup holds the shared parameter instances that its application traverses,
 * split into error, normal and virtual lists. Enumerating the object yields those lists
 * application by application, in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using SELNEVO.Configuration;

namespace SELNEVO.FFC.ConfigSerializer.Ser
{
    internal sealed class SerParameters: IEnumerable<SerParameter>
    {
        public SerParameters(SELNEVO.Configuration.Configuration configuration)
        {
            // A set, so the per-parameter error check in MakeApplicationGroup is a constant-time
            // membership test.
            HashSet<string> errorDefinitionParameters = new HashSet<string>(configuration.GetErrorDefinitionParameterIdentifiers());

            // ToDictionary throws on a repeated Identifier, so each identifier maps to exactly one
            // SerParameter. That one instance is reused by every application that lists it.
            var uniqueParameters = (from p in configuration.GetParameters() select new SerParameter(p))
                .ToDictionary(p => p.Identifier);

            // Keyed by the group's Identifier but looked up below by application Name, so the two
            // must match or the lookup throws KeyNotFoundException.
            var serRootGroups = (from a in configuration.GetApplications() select new SerParameterGroup(a, uniqueParameters))
                .ToDictionary(ap => ap.Identifier);

            // The ordinal sort by name fixes each application's index, so an application's index
            // does not depend on the order GetApplications returns.
            this.ApplicationGroups = configuration.GetApplications().OrderBy(a => a.Name, StringComparer.Ordinal).Select((a, index) => MakeApplicationGroup(index, a.Name, serRootGroups[a.Name], a.TraverseParameters(), uniqueParameters, errorDefinitionParameters)).ToList();
            this.ParameterCount = uniqueParameters.Count;
            // Sums the two child counts of each root group.
            this.ParameterGroupCount = serRootGroups.Values.Sum(ap => ap.ChildSubtreeGroupsCount + ap.ChildGroups.Count);
        }

        private static ApplicationGroup MakeApplicationGroup(int applicationGroupIndex, string applicationName, SerParameterGroup rootGroup, IEnumerable<Parameter> parameters, Dictionary<string, SerParameter> uniqueParameters, HashSet<string> errorDefinitionParameterIdentifiers)
        {
            // The application will have the exact same instance of SerParameterGroup as the root
            // group, since the hierarchy is exactly the same.
            List<SerParameter> errorParameters = new List<SerParameter>();
            List<SerParameter> normalSubParameters = new List<SerParameter>();
            List<SerParameter> virtualParameters = new List<SerParameter>();
            // Identifiers are sorted ordinally, then split by error membership, and the error
            // group is ordered first. For example, "b", "A" and "c" with only "c" an error
            // identifier yield c, then A and b.
            var query = from p in parameters.OrderBy(p => p.Identifier, StringComparer.Ordinal)
                        group p by errorDefinitionParameterIdentifiers.Contains(p.Identifier) into g
                        orderby g.Key == true ? 1 : 0 descending
                        from p in g
                        select new { IsErrorParameter = g.Key, Parameter = uniqueParameters[p.Identifier] };
            foreach (var result in query)
            {
                var isErrorParameter = result.IsErrorParameter;
                var ap = result.Parameter;
                // This mutates the shared instance, so a parameter traversed by several
                // applications keeps the index of the last application processed.
                ap.ApplicationGroupIndex = applicationGroupIndex;
                switch (ap.Type)
                {
                    case ParameterType.StandardParameter:
                        if (isErrorParameter)
                            errorParameters.Add(ap);
                        else
                            normalSubParameters.Add(ap);
                        break;

                    // Virtual parameters go to their own list whether or not they are error
                    // identifiers.
                    case ParameterType.VirtualParameter:
                        virtualParameters.Add(ap);
                        break;

                    // Any parameter type other than standard or virtual aborts the whole
                    // construction.
                    default:
                        throw new NotImplementedException();
                }
            }
            return new ApplicationGroup()
            {
                ApplicationName = applicationName,
                RootParameterGroup = rootGroup,
                StandardErrorParameters = errorParameters,
                StandardNormalParameters = normalSubParameters,
                VirtualParameters = virtualParameters,
            };
        }

        /// <summary>
        /// A default instance has null collections, so its count and concatenation members would
        /// throw until the fields are filled.
        /// </summary>
        public struct ApplicationGroup
        {
            public string ApplicationName;
            public SerParameterGroup RootParameterGroup;
            public IReadOnlyCollection<SerParameter> StandardErrorParameters;
            public IReadOnlyCollection<SerParameter> StandardNormalParameters;
            public IReadOnlyCollection<SerParameter> VirtualParameters;

            /// <summary>
            /// Yields error, then normal, then virtual parameters, matching the counts below.
            /// </summary>
            public IEnumerable<SerParameter> AllParameters => StandardErrorParameters.Concat(StandardNormalParameters).Concat(VirtualParameters);

            public IEnumerable<SerParameter> AllStandardParameters => StandardErrorParameters.Concat(StandardNormalParameters);

            public int AllParametersCount => StandardErrorParameters.Count + StandardNormalParameters.Count + VirtualParameters.Count;
            public int StandardParametersCount => StandardErrorParameters.Count + StandardNormalParameters.Count;
        }

        /// <summary>
        /// Depends only on applications; parameters that no application references still count in
        /// ParameterCount.
        /// </summary>
        public bool IsEmpty => ApplicationGroups.Count == 0;
        public int ParameterCount { get; }
        public int ParameterGroupCount { get; }

        public IReadOnlyCollection<ApplicationGroup> ApplicationGroups { get; }

        public IEnumerable<SerParameter> AllParameters => ApplicationGroups.SelectMany(a => a.AllParameters);

        public IEnumerable<SerParameterGroup> RootParameterGroups => ApplicationGroups.Select(a => a.RootParameterGroup);

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// A parameter traversed by more than one application is yielded once per application.
        /// </summary>
        public IEnumerator<SerParameter> GetEnumerator() => AllParameters.GetEnumerator();
    }
}
