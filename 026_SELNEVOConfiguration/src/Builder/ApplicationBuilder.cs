using System;
using System.Collections.Generic;

namespace SELNEVO.Configuration.Builder
{
    /// <summary>
    /// Builds an application.
    /// </summary>
    public sealed class ApplicationBuilder
    {
        /// <summary>
        /// Name and description start out equal; the name must stay non-empty, while the
        /// description may later differ from it.
        /// </summary>
        private string name;
        private string description;
        private ApplicationIdentity identity;
        private ApplicationRda rdaInfo;
        /// <summary>
        /// The collection fields stay null until first read through their properties, which create
        /// empty lists on demand.
        /// </summary>
        private IList<ParameterGroupBuilder> childParameterGroups;
        private IList<ParameterBuilder> childParameters;
        private IList<ChannelBuilder> channels;
        private IList<ConversionBuilder> conversions;
        private IList<ErrorDefinitionBuilder> errorDefinitions;
        private IList<EventDefinitionBuilder> eventDefinitions;

        /// <summary>
        /// Creates an application builder based on the name.
        /// </summary>
        /// <param name="name">The name.</param>
        public ApplicationBuilder(string name)
        {
            // An empty name is rejected along with null, both reported as ArgumentNullException.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }

            this.name = name;
            // Defaults to the name so that a description is never null after construction.
            description = name;
        }

        /// <summary>
        /// Gets or sets the application name.
        /// </summary>
        public string Name
        {
            get => name;
            set
            {
                // Same rule as the constructor: null and empty names both throw.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException(nameof(Name));
                }

                name = value;
            }
        }

        /// <summary>
        /// Gets or sets the application description.
        /// </summary>
        public string Description
        {
            get => description;
            set
            {
                // A null value is rejected, so the description is never null.
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(Description));
                }

                description = value;
            }
        }

        /// <summary>
        /// Gets or sets the application identity.
        /// </summary>
        public ApplicationIdentity Identity
        {
            get => identity;
            set => identity = value;
        }

        /// <summary>
        /// Gets or sets the application rDA information.
        /// </summary>
        public ApplicationRda RdaInfo
        {
            // An unset value reads as ApplicationRda.NotSupported, so readers never see null here;
            // assigning null restores that default.
            get => rdaInfo ?? ApplicationRda.NotSupported;
            set => rdaInfo = value;
        }

        /// <summary>
        /// Gets the list of child parameter groups.
        /// </summary>
        public IList<ParameterGroupBuilder> ChildParameterGroups
        {
            // Created lazily, so reading the property always yields a list that callers can add to
            // directly; setting null throws instead of clearing.
            get => childParameterGroups ?? (childParameterGroups = new List<ParameterGroupBuilder>());
            set => childParameterGroups = value ?? throw new ArgumentNullException(nameof(ChildParameterGroups));
        }

        /// <summary>
        /// Gets the list of child parameters.
        /// </summary>
        public IList<ParameterBuilder> ChildParameters
        {
            get => childParameters ?? (childParameters = new List<ParameterBuilder>());
            set => childParameters = value ?? throw new ArgumentNullException(nameof(ChildParameters));
        }

        /// <summary>
        /// Gets the list of channels.
        /// </summary>
        public IList<ChannelBuilder> Channels
        {
            get => channels ?? (channels = new List<ChannelBuilder>());
            set => channels = value ?? throw new ArgumentNullException(nameof(Channels));
        }

        /// <summary>
        /// Gets the list of conversions.
        /// </summary>
        public IList<ConversionBuilder> Conversions
        {
            get => conversions ?? (conversions = new List<ConversionBuilder>());
            set => conversions = value ?? throw new ArgumentNullException(nameof(Conversions));
        }

        /// <summary>
        /// Gets the list of error definitions.
        /// </summary>
        public IList<ErrorDefinitionBuilder> ErrorDefinitions
        {
            get => errorDefinitions ?? (errorDefinitions = new List<ErrorDefinitionBuilder>());
            set => errorDefinitions = value ?? throw new ArgumentNullException(nameof(ErrorDefinitions));
        }

        /// <summary>
        /// Gets the list of event definitions.
        /// </summary>
        public IList<EventDefinitionBuilder> EventDefinitions
        {
            get => eventDefinitions ?? (eventDefinitions = new List<EventDefinitionBuilder>());
            set => eventDefinitions = value ?? throw new ArgumentNullException(nameof(EventDefinitions));
        }

        /// <summary>
        /// Builds a configuration.
        /// </summary>
        /// <returns>The built configuration.</returns>
        public Configuration BuildConfiguration()
        {
            // Wraps this builder as the only application in a fresh ConfigurationBuilder, so all
            // configuration-level building and checks run the same way as for multiple
            // applications.
            return new ConfigurationBuilder {Applications = {this}}.BuildConfiguration();
        }
    }
}
