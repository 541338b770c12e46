using System.Collections.Generic;

namespace SELNEVO.Configuration.Filter
{
    /// <summary>
    /// A parameter group that gets its values from an underlying parameter group.
    /// </summary>
    public abstract class ParameterGroupFilter : ParameterGroup
    {
        /// <summary>
        /// Held as an interface, not a ParameterGroup, so any tree group can be wrapped; child
        /// collections are returned exactly as that group produces them.
        /// </summary>
        private readonly IParameterTreeGroup parameterGroup;

        /// <summary>
        /// Creates a new parameter group filter based on an underlying parameter group.
        /// </summary>
        protected ParameterGroupFilter(IParameterTreeGroup parameterGroup)
        {
            // Rejecting null here lets the pass-through members dereference the field freely.
            this.parameterGroup = parameterGroup ?? throw new System.ArgumentNullException(nameof(parameterGroup));
        }

        /// <inheritdoc />
        public override string Identifier => parameterGroup.Identifier;

        /// <inheritdoc />
        public override string Description => parameterGroup.Description;

        /// <inheritdoc />
        public override IReadOnlyCollection<ParameterGroup> GetChildParameterGroups()
            => parameterGroup.GetChildParameterGroups();

        /// <inheritdoc />
        public override IReadOnlyCollection<Parameter> GetChildParameters()
            => parameterGroup.GetChildParameters();
    }
}
