using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace SELNEVO.RTA.Model
{
    /// <summary>
    /// Represents a session.
    /// </summary>
    [JsonObject(
        ItemNullValueHandling = NullValueHandling.Ignore)]
    public class Session
    {
        /// <summary>
        /// Parameterless constructor for the JSON deserializer, which then fills the properties.
        /// Every [JsonRequired] property must be present in the input or deserialization throws.
        /// </summary>
        public Session()
        {
        }

        /// <summary>
        /// Sets the four [JsonRequired] properties. All other members stay null here, and the
        /// class-level NullValueHandling.Ignore leaves them out of the JSON entirely.
        /// </summary>
        public Session(string identity, SessionState state, DateTimeOffset timestamp, string identifier)
        {
            // The required string arguments are not checked for null. Serializing a Session with a
            // null required member makes Json.NET throw, so callers must pass real values.
            Identity = identity;
            // State is written as a camel-cased enum name rather than a number, so renaming a
            // SessionState member changes the wire value.
            State = state;
            // Timestamp is the time of this event, not of the recording. The recorded span is held
            // in StartTimestamp/EndTimestamp or TimeRange.
            Timestamp = timestamp;
            // Identifier names the session, while Identity (from the adapter) is a separate value.
            // Both are required and must not be swapped.
            Identifier = identifier;
        }

        /// <summary>
        /// Gets or sets the adapter identity.
        /// </summary>
        [JsonRequired]
        public string Identity { get; set; }

        /// <summary>
        /// Gets or sets the session state.
        /// </summary>
        [JsonRequired]
        [JsonConverter( typeof( StringEnumConverter ), typeof( CamelCaseNamingStrategy ) )]
        public SessionState State { get; set; }

        /// <summary>
        /// Gets or sets the event timestamp.
        /// </summary>
        [JsonRequired]
        public DateTimeOffset Timestamp { get; set; }

        /// <summary>
        /// Gets or sets the start timestamp.
        /// </summary>
        public DateTimeOffset? StartTimestamp { get; set; }

        /// <summary>
        /// Gets or sets the end timestamp.
        /// </summary>
        public DateTimeOffset? EndTimestamp { get; set; }

        /// <summary>
        /// Gets or sets the time range
        /// </summary>
        public SessionTimeRange TimeRange { get; set; }

        /// <summary>
        /// Gets or sets the session identifier.
        /// </summary>
        [JsonRequired]
        public string Identifier { get; set; }

        /// <summary>
        /// Gets or sets the extended details dictionary.
        /// </summary>
        /// <remarks>
        /// These are key=>object pairs that are most likely send using the JSON format.
        /// </remarks>
        public IDictionary<string, object> Details { get; set; }

        /// <summary>
        /// Gets or set the extended details dictionary.
        /// </summary>
        /// <remarks>
        /// This is a key=>dictionary pair that specifies keyvalue pairs for each extension.
        /// </remarks>
        public IDictionary<string, IDictionary<string, object>> ExtDetails { get; set; }

        /// <summary>
        /// Gets or sets the type of session.
        /// </summary>
        /// <remarks>
        /// This type may be used by clients for more display purposes.
        /// </remarks>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the overall quality of the session (from 0..1).
        /// </summary>
        /// <remarks>
        /// This quality may be used by clients for display purposes.
        /// </remarks>
        public double? Quality { get; set; }

        /// <summary>
        /// Gets or sets the session group.
        /// </summary>
        public string Group { get; set; }

        /// <summary>
        /// Gets a version identifier for this nested folder tree.
        /// </summary>
        /// <remarks>
        /// This is something that ideally is incremented when any child session (recursively) has any changes. Typically, this should be a
        /// monotonic counter.
        /// </remarks>
        public string Version { get; set; }

        /// <summary>
        /// Gets a list of alternate identifiers that resolve to this session. This may be null if no alternate identifiers are known.
        /// </summary>
        /// <remarks>
        /// An alternate identifier is a URI prefix-qualified alternate unique identifier for a session. In this context, 'alternate' means that it is not the same value
        /// (or format) as in the <see cref="Identifier"/> field.
        /// </remarks>
        public IList<string> Alternates { get; set; }

        /// <summary>
        /// Gets the children of this session, if any.
        /// </summary>
        /// <remarks>
        /// You may not both include a list of children and specify a session has children.
        /// </remarks>
        public IList<string> Children { get; set; }

        /// <summary>
        /// Gets the custom config file bindings for this session. This may be null if no custom config were used for this session.
        /// </summary>
        public IList<SessionConfigBinding> ConfigBindings { get; set; }

        /// <summary>
        /// Gets or sets the markers associated with this session, indexed by category.
        /// </summary>
        public IDictionary<string, IList<SessionMarker>> Markers { get; set; }
    }
}
