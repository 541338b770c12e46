/*
 * Represents one node in a parameter-group tree that is built on demand. Child groups and
 * parameters are stored in the message only as RecordRef lists. They are resolved by the two
 * reader delegates the first time they are requested. Each child group receives the same
 * application name and readers, so the whole tree shares them. Each level is materialized only
 * when its parent's getter is first called.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SELNEVO.Configuration;
using SELNEVO.FFC.Protobuf;

namespace SELNEVO.FFC.Configuration
{
    internal sealed class FastConfigParameterGroup : ParameterGroup
    {
        private readonly Format.Protobuf.ParameterGroup apbParameterGroup;
        private readonly Lazy<IReadOnlyCollection<ParameterGroup>> childGroups;
        private readonly Lazy<IReadOnlyCollection<Parameter>> parameters;

        internal FastConfigParameterGroup(string applicationName,
                                          Format.Protobuf.ParameterGroup apbParameterGroup,
                                          Func<IEnumerable<RecordRef>, IEnumerable<Format.Protobuf.ParameterGroup>> apbParameterGroupsReader,
                                          Func<IEnumerable<RecordRef>, IEnumerable<Parameter>> parametersReader)
        {
            this.apbParameterGroup = apbParameterGroup;
            // With PublicationOnly, concurrent first calls can each run the reader, but only one
            // result is stored and returned to all callers.
            this.childGroups = new Lazy<IReadOnlyCollection<ParameterGroup>>(() =>
            {
                // Recursive step: each resolved message becomes a group with its own unbuilt Lazy
                // fields, so grandchildren are not read here. The list is materialized before
                // wrapping so that the reader runs exactly once for each published result.
                return apbParameterGroupsReader(apbParameterGroup.ChildGroups).
                          Select(pg => new FastConfigParameterGroup(applicationName, pg, apbParameterGroupsReader, parametersReader)).
                          ToList().
                          AsReadOnly();
            }, System.Threading.LazyThreadSafetyMode.PublicationOnly);
            this.parameters = new Lazy<IReadOnlyCollection<Parameter>>(() =>
            {
                // Resolves this group's parameter references with the shared reader, keeping the
                // order in which the reader yields them.
                return parametersReader(apbParameterGroup.ParameterRefs).ToList().AsReadOnly();
            }, System.Threading.LazyThreadSafetyMode.PublicationOnly);
        }

        public override string Identifier
        {
            get => this.apbParameterGroup.Identifier;
        }

        public override string Description
        {
            get => this.apbParameterGroup.Description;
        }

        public override IReadOnlyCollection<ParameterGroup> GetChildParameterGroups()
        {
            return this.childGroups.Value;
        }

        public override IReadOnlyCollection<Parameter> GetChildParameters()
        {
            return this.parameters.Value;
        }
    }
}
