/*
 * Holds one immutable node of a parameter group tree: an identifier, a description, child groups
 * and direct parameters. The constructor snapshots both lists, and the two getters return those
 * snapshots, so the tree cannot be changed through this node after construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace SELNEVO.Configuration.Impl
{
    internal sealed class ParameterGroupImpl : ParameterGroup
    {
        private readonly string identifier;
        private readonly string description;
        private readonly ImmutableList<ParameterGroup> childGroups;
        private readonly ImmutableList<Parameter> parameters;

        /// <summary>
        /// All four arguments are required; empty lists are allowed and give a node with no
        /// children or no parameters.
        /// </summary>
        internal ParameterGroupImpl(string identifier, string description, IList<ParameterGroup> childGroups, IList<Parameter> parameters)
        {
            if (identifier == null)
            {
                throw new ArgumentNullException(nameof(identifier));
            }
            if (description == null)
            {
                throw new ArgumentNullException(nameof(description));
            }
            if (childGroups == null)
            {
                throw new ArgumentNullException(nameof(childGroups));
            }
            if (parameters == null)
            {
                throw new ArgumentNullException(nameof(parameters));
            }
            this.identifier = identifier;
            this.description = description;
            // Both lists are copied into immutable lists, so later edits to the caller's lists do
            // not reach this group, and the returned collections cannot be modified.
            this.childGroups = childGroups.ToImmutableList();
            this.parameters = parameters.ToImmutableList();
        }

        public override string Identifier => identifier;

        public override string Description => description;

        public override IReadOnlyCollection<ParameterGroup> GetChildParameterGroups()
        {
            return childGroups;
        }

        public override IReadOnlyCollection<Parameter> GetChildParameters()
        {
            return parameters;
        }
    }
}
