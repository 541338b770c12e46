using System;
using System.Collections.Generic;

namespace SELNEVO.Configuration.Builder
{
    /// <summary>
    /// Allows for configuration of a <see cref="ParameterGroup"/>.
    /// </summary>
    public sealed class ParameterGroupBuilder
    {
        // A unique short string used to identify this parameter within the application.
        private string identifier;

        // A descriptive and meaningful description of this parameter group.
        private string description;

        // The collection of child parameter groups this parameter group uses
        private IList<ParameterGroupBuilder> childParameterGroups = new List<ParameterGroupBuilder>();

        // The collection of child parameters in this parameter group
        private IList<ParameterBuilder> childParameters = new List<ParameterBuilder>();


        /// <summary>
        /// Constructs a new instance of a <see cref="ParameterGroupBuilder"/> instance with the provided
        /// identifier and description.
        /// </summary>
        /// <param name="identifier">
        /// Unique and meaningful short string used to identify this parameter within the application.
        /// </param>
        /// <param name="description">
        /// Meaningful and descriptive name used to identify this parameter outside of the
        /// application to the user, or if there is no Description, in the application.
        /// </param>
        public ParameterGroupBuilder(string identifier, string description)
        {
            // Identifier must be non-empty, but the constructor accepts an empty description.
            if (string.IsNullOrEmpty(identifier))
            {
                throw new ArgumentNullException(nameof(identifier));
            }
            if (description == null)
            {
                // Only null is rejected here; the Description setter below also rejects empty
                // strings.
                throw new ArgumentNullException(nameof(description));
            }

            this.identifier = identifier;
            this.description = description;
        }

        /// <summary>
        /// A unique and meaningful short string used to identify the parameter group within the
        /// application.
        /// </summary>
        public string Identifier
        {
            get => identifier;
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException(nameof(Identifier));
                }
                identifier = value;
            }
        }

        /// <summary>
        /// A descriptive and meaningful description of this parameter group.
        /// </summary>
        public string Description
        {
            get => description;
            set
            {
                // This is stricter than the constructor, which allows an empty description.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException(nameof(Description));
                }
                description = value;
            }
        }

        /// <summary>
        /// The collection of child parameter groups this parameter group uses.
        /// </summary>
        public IList<ParameterGroupBuilder> ChildParameterGroups
        {
            // Returns the live list; nesting groups is done by adding to it. Nothing stops a group
            // from being added to itself or twice.
            get => childParameterGroups;
            set
            {
                if(value == null)
                {
                    throw new ArgumentNullException(nameof(ChildParameterGroups));
                }
                // Stored by reference, not copied; null is rejected so the list is never null.
                childParameterGroups = value;
            }
        }

        /// <summary>
        /// The collection of child parameters in this parameter group.
        /// </summary>
        public IList<ParameterBuilder> ChildParameters
        {
            // Returns the live list; the same ParameterBuilder may be added to more than one
            // group.
            get => childParameters;
            set
            {
                if(value == null)
                {
                    throw new ArgumentNullException(nameof(ChildParameters));    
                }
                // Stored by reference, not copied; null is rejected.
                childParameters = value;
            }
        }
    }
}
