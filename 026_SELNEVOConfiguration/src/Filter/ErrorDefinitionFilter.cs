/*
 * Decorates an error definition by forwarding each of its properties to a wrapped instance, so a
 * subclass can override only the ones it changes.
 */
namespace SELNEVO.Configuration.Filter
{
    using System;

    public abstract class ErrorDefinitionFilter : ErrorDefinition
    {
        private readonly ErrorDefinition errorDefinition;

        /// <summary>
        /// Rejects a null definition with ArgumentNullException, which lets every property forward
        /// without a null check.
        /// </summary>
        protected ErrorDefinitionFilter(ErrorDefinition errorDefinition)
        {
            this.errorDefinition = errorDefinition ?? throw new ArgumentNullException(nameof(errorDefinition));
        }

        public override string Name => errorDefinition.Name;

        public override string Description => errorDefinition.Description;

        public override string Group => errorDefinition.Group;

        public override string ApplicationName => errorDefinition.ApplicationName;

        public override string CurrentErrorIdentifier => errorDefinition.CurrentErrorIdentifier;

        public override string LoggedErrorIdentifier => errorDefinition.LoggedErrorIdentifier;

        public override byte Bit => errorDefinition.Bit;
    }
}
