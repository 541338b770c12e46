namespace SELNEVO.Configuration.Filter
{
    /// <summary>
    /// An event definition that gets values from an underlying event definition.
    /// </summary>
    public abstract class EventDefinitionFilter : EventDefinition
    {
        /// <summary>
        /// Every overridden member reads from this instance on each access, so changes visible
        /// through the underlying definition show through the filter.
        /// </summary>
        private readonly EventDefinition eventDefinition;
        
        /// <summary>
        /// Creates a new event definition filter based on an underlying event definition.
        /// </summary>
        /// <param name="eventDefinition">An underlying event definition.</param>
        protected EventDefinitionFilter(
            EventDefinition eventDefinition)
        {
            // Rejecting null here lets every overridden member dereference the field without a
            // check.
            this.eventDefinition = eventDefinition ?? throw new System.ArgumentNullException(nameof(eventDefinition));
        }

        /// <inheritdoc />
        public override int Id => eventDefinition.Id;

        /// <inheritdoc />
        public override string IdCode => eventDefinition.IdCode;

        /// <inheritdoc />
        public override string Description => eventDefinition.Description;

        /// <inheritdoc />
        public override string ApplicationName => eventDefinition.ApplicationName;

        /// <inheritdoc />
        public override EventPriority Priority => eventDefinition.Priority;

        /// <inheritdoc />
        public override System.Collections.Generic.IReadOnlyList<string> ConversionNames
            => eventDefinition.ConversionNames;
    }
}
