using System;
using System.Collections.Generic;

namespace SELNEVO.Configuration.Builder
{
    /// <summary>
    /// Allows for configuration of Event Definition attributes.
    /// </summary>
    public sealed class EventDefinitionBuilder
    {
        // The event identifier defined by the flight software for this Event Definition.
        private int id;

        // A human readable description for this Event Definition.
        private string description;

        // The identifier that is used in the log output for this Event Definition.
        private string idCode;

        // The priority of the Event Definition.
        private EventPriority priority = EventPriority.Debug;

        // The names of the Conversions to be used to create argument values.
        private IList<string> conversionNames = new List<string>(3);

        /// <summary>
        /// Constructs a new <see cref="EventDefinitionBuilder"/> instance with minimal defaults.
        /// </summary>
        /// <param name="id">
        /// The event identifier defined by the flight software for this Event Definition.
        /// </param>
        /// <param name="description">
        /// A human readable description for this Event Definition.
        /// </param>
        public EventDefinitionBuilder(int id, string description)
        {
            this.id = id;
            // Description must be non-null; an empty string is accepted. IdCode gets no value here
            // and stays null until set.
            this.description = description ?? throw new ArgumentNullException(nameof(description));
        }

        /// <summary>
        /// The event identifier defined by the flight software for this Event Definition.
        /// </summary>
        public int Id
        {
            get => id;
            set => id = value;
        }

        /// <summary>
        /// A human readable description for this Event Definition.
        /// </summary>
        public string Description
        {
            get => description;
            // Same null rule as the constructor, so Description never becomes null.
            set => description = value ?? throw new ArgumentNullException(nameof(Description));
        }

        /// <summary>
        /// Indicates what priority level this Event Definition has.
        /// </summary>
        public EventPriority Priority
        {
            get => priority;
            set => priority = value;
        }

        /// <summary>
        /// The conversions to be used to create argument values.
        /// </summary>
        public IList<string> ConversionNames
        {
            // Returns the live list, so callers add conversion names directly; it starts empty
            // with a capacity of 3.
            get => conversionNames;
            // The assigned list is stored by reference, not copied.
            set => conversionNames = value ?? throw new ArgumentNullException(nameof(ConversionNames));
        }

        /// <summary>
        /// The identifier that is used in the log output for this Event Definition.
        /// </summary>
        public string IdCode
        {
            get => idCode;
            // No check: null is allowed and is the starting value.
            set => idCode = value;
        }
    }
}
