namespace SELNEVO.RTA.Model.Metamodel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Describes the available set of capabilities that some session property supports.
    /// </summary>
    /// <see cref="SessionMetamodel"/>
    public struct PropertyCapabilities
    {
        /// <summary>
        /// The singleton value that indicates the property supports nothing.
        /// </summary>
        public static readonly PropertyCapabilities None = default(PropertyCapabilities);

        /// <summary>
        /// Gets or sets whether or not the property can be used to filter collections of sessions.
        /// </summary>
        public bool Filter { get; set; }

        /// <summary>
        /// Gets or sets whether or not the property can be used to sort collections of sessions.
        /// </summary>
        public bool Sort { get; set; }
    }


    /// <summary>
    /// Encapsulates value and range constraints. For clients, it's assumed that all constraints defined here are used for hinting at UI behaviors.
    /// For servers, it's assumed that the constraints are used for validating values asked for using filters.
    /// </summary>
    /// <seealso cref="SessionPropertyDescriptor"/>
    /// <seealso cref="SessionDetailPropertyDescriptor"/>
    [Newtonsoft.Json.JsonObject(ItemNullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    public class PropertyConstraints
    {
        /// <summary>
        /// Returns a list of known values. The meaning of the values is highly dependent on the linked <see cref="SessionDetailPropertyDescriptor.Type"/>. 
        /// <see cref="PropertyType.String"/> types will return strings, whereas all other scalar types will return numbers.
        /// </summary>
        public IList<object> Values { get; set; }

        /// <summary>
        /// Indicates whether or not values outside of <see cref="Values"/> may be specified.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Ignore)]
        public bool OnlyValues { get; set; }

        /// <summary>
        /// Gets or sets the minimum value for the type of this property.
        /// </summary>
        public object Minimum { get; set; }

        /// <summary>
        /// Gets or sets the maximum value for the type of this property.
        /// </summary>
        public object Maximum { get; set; }

        /// <summary>
        /// Gets or sets the exclusive minimum value for the type of this property.
        /// </summary>
        public object MinimumExclusive { get; set; }

        /// <summary>
        /// Gets or sets the exclusive maximum value for the type of this property.
        /// </summary>
        public object MaximumExclusive { get; set; }


        /// <summary>
        /// Gets or sets the minimum length allowed for this property. If applied to a <see cref="PropertyType.String"/>, this may be the minimum number of characters. 
        /// If applied to a collection type (i.e. <see cref="PropertyType.DateTimeRange"/> or <see cref="PropertyType.DoubleRange"/>, this may be the minimum number of values.
        /// </summary>
        public int? MinLength { get; set; }

        /// <summary>
        /// Gets or sets the maximum length allowed for this property. If applied to a <see cref="PropertyType.String"/>, this may be the maximum number of characters. 
        /// If applied to a collection type (i.e. <see cref="PropertyType.DateTimeRange"/> or <see cref="PropertyType.DoubleRange"/>, this may be the maximum number of values.
        /// </summary>
        public int? MaxLength { get; set; }

        /// <summary>
        /// Gets or sets the regular expression that applied to this property.
        /// </summary>
        public string Regex { get; set; }
    }

    /// <summary>
    /// Describes additional information for a distinct value of a session property. This may include information such as a human readable name, a human readable
    /// description, or additional linked information.
    /// </summary>
    /// <seealso cref="PropertyDisplay"/>
    /// <seealso cref="PropertyDisplayEnum"/>
    /// <seealso cref="SessionPropertyDescriptor"/>
    /// <seealso cref="SessionDetailPropertyDescriptor"/>
    [Newtonsoft.Json.JsonObject(ItemNullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    public class PropertyDisplay
    {
        /// <summary>
        /// Gets or sets the unit of this property.
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// Gets or sets the formatting of this property.
        /// </summary>
        public string Format { get; set; }

        /// <summary>
        /// Gets or sets the enumeration information for this property.
        /// </summary>
        public PropertyDisplayEnum Enum { get; set; }
    }

    /// <summary>
    /// Describes the enumeration display characteristics of a property.
    /// </summary>
    /// <seealso cref="PropertyDisplay"/>
    public class PropertyDisplayEnum
    {
        /// <summary>
        /// Gets or sets the values of this property that this enumeration describes.
        /// </summary>
        [Newtonsoft.Json.JsonRequired]
        public IList<double> Values { get; set; }

        /// <summary>
        /// Gets or sets the textual, human readable representation of <see cref="Values"/>.
        /// </summary>
        [Newtonsoft.Json.JsonRequired]
        public IList<string> Text { get; set; }

        /// <summary>
        /// Gets or sets the default value when no value is specified.
        /// </summary>
        public string Default { get; set; }
    }

    /// <summary>
    /// Describes a sort request of some set of sessions.
    /// </summary>
    public class PropertySortDescriptor
    {
        /// <summary>
        /// Constructs a new, empty <see cref="PropertySortDescriptor"/>.
        /// </summary>
        public PropertySortDescriptor()
        {
            // Intentionally left empty.
        }

        /// <summary>
        /// Constructs a new descriptor initialized to the given data.
        /// </summary>
        public PropertySortDescriptor(string id, PropertySortOrder order)
        {
            // Neither argument is checked. JsonRequired is enforced only when Newtonsoft.Json
            // deserializes, so a null id built through this constructor is only rejected after a
            // round trip.
            Id = id;
            Order = order;
        }

        /// <summary>
        /// Gets or sets the property to sort by.
        /// </summary>
        [Newtonsoft.Json.JsonRequired]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the order to sort the collection by, along <see cref="Id"/>.
        /// </summary>
        [Newtonsoft.Json.JsonRequired]
        public PropertySortOrder Order { get; set; }
    }

    /// <summary>
    /// Describes a summary of some session property. This must include the property identifier and the display label. The descriptor description may be optionally included.
    /// </summary>
    [Newtonsoft.Json.JsonObject(ItemNullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    public class PropertySummary
    {
        /// <summary>
        /// Constructs a new, empty <see cref="PropertySummary"/>.
        /// </summary>
        public PropertySummary()
        {
            // Intentionally left empty.
        }

        /// <summary>
        /// Constructs a new summary initialized to the given data.
        /// </summary>
        public PropertySummary(string id, string label, String description = null)
        {
            // A null description is left out of the serialized JSON because of the class-level
            // null handling. Id and Label are JsonRequired but are not checked here.
            Id = id;
            Label = label;
            Description = description;
        }

        /// <summary>
        /// Gets or sets the property that this summary is for.
        /// </summary>
        [Newtonsoft.Json.JsonRequired]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the human readable label.
        /// </summary>
        [Newtonsoft.Json.JsonRequired]
        public string Label { get; set; }

        /// <summary>
        /// Gets or sets the human readable description.
        /// </summary>
        public string Description { get; set; }
    }


    /// <summary>
    /// Describes the metadata for an individual session detail property, excluding the property identifier.
    /// </summary>
    /// <seealso cref="SessionDetailPropertyGroupDescriptor"/>
    /// <seealso cref="SessionMetamodel.Details"/>
    [Newtonsoft.Json.JsonObject(ItemNullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    public class SessionDetailPropertyDescriptor
    {
        /// <summary>
        /// Constructs a new, empty <see cref="SessionDetailPropertyDescriptor"/>.
        /// </summary>
        public SessionDetailPropertyDescriptor()
        {
            // Intentionally left empty.
        }

        /// <summary>
        /// Constructs a new, descriptor with the given data.
        /// </summary>
        public SessionDetailPropertyDescriptor(string label)
        {
            // Label is not validated. A null label serializes, but it fails the JsonRequired check
            // when deserialized.
            Label = label;
        }

        /// <summary>
        /// Gets or sets the label for this property.
        /// </summary>
        [Newtonsoft.Json.JsonRequired]
        public string Label { get; set; }

        /// <summary>
        /// Gets or sets the human readable description of this property.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the property type.
        /// </summary>
        public PropertyType? Type { get; set; }

        /// <summary>
        /// Gets or sets the property capabilities.
        /// </summary>
        public PropertyCapabilities Capabilities { get; set; }

        /// <summary>
        /// Gets or sets the property display descriptor.
        /// </summary>
        public PropertyDisplay Display { get; set; }

        /// <summary>
        /// Gets or sets the property constraints.
        /// </summary>
        public PropertyConstraints Constraints { get; set; }

    }

    /// <summary>
    /// Describes the metadata for a group of session detail properties.
    /// </summary>
    /// <seealso cref="SessionDetailPropertyDescriptor"/>
    /// <seealso cref="SessionMetamodel.Details"/>
    public class SessionDetailPropertyGroupDescriptor
    {
        /// <summary>
        /// Constructs a new, empty <see cref="SessionDetailPropertyGroupDescriptor"/>.
        /// </summary>
        public SessionDetailPropertyGroupDescriptor()
        {
            // Intentionally left empty.
        }

        /// <summary>
        /// Constructs a new, descriptor with the given data.
        /// </summary>
        public SessionDetailPropertyGroupDescriptor(string label)
        {
            // Label is not validated. Properties stays null unless it is set, and a null
            // Properties is written out as a JSON null because this class has no null-ignore
            // attribute.
            Label = label;
        }

        /// <summary>
        /// Gets or sets the label for this group.
        /// </summary>
        [Newtonsoft.Json.JsonRequired]
        public string Label { get; set; }

        /// <summary>
        /// Gets or sets a human readable description of this group.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets a collection of property identifiers to property descriptors.
        /// </summary>
        public IDictionary<string, SessionDetailPropertyDescriptor> Properties { get; set; }
    }

    /// <summary>
    /// Describes the metamodel that governs the session hierarchy, providing metadata for actions that are supported against session data.
    /// </summary>
    [Newtonsoft.Json.JsonObject(ItemNullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    public class SessionMetamodel
    {
        /// <summary>
        /// Gets or sets the capabilities associated with session state.
        /// </summary>
        public PropertyCapabilities State { get; set; }

        /// <summary>
        /// Gets or sets the metadata for the <see cref="SessionInfo.Timestamp"/> property.
        /// </summary>
        public SessionPropertyDescriptor Timestamp { get; set; }

        /// <summary>
        /// Gets or sets the metadata for the <see cref="SessionInfo.StartTimestamp"/> property.
        /// </summary>
        public SessionPropertyDescriptor StartTimestamp { get; set; }

        /// <summary>
        /// Gets or sets the metadata for the <see cref="SessionInfo.EndTimestamp"/> property.
        /// </summary>
        public SessionPropertyDescriptor EndTimestamp { get; set; }

        /// <summary>
        /// Gets or sets the metadata for the <see cref="SessionInfo.Identifier"/> property.
        /// </summary>
        public SessionPropertyDescriptor Identifier { get; set; }

        /// <summary>
        /// Gets or sets the metadata for the <see cref="SessionInfo.Type"/> property.
        /// </summary>
        public SessionPropertyDescriptor Type { get; set; }

        /// <summary>
        /// Gets or sets the metadata for the <see cref="SessionInfo.Quality"/> property.
        /// </summary>
        public SessionPropertyDescriptor Quality { get; set; }

        /// <summary>
        /// Gets or sets the metadata for the <see cref="SessionInfo.Group"/> property.
        /// </summary>
        public SessionPropertyDescriptor Group { get; set; }

        /// <summary>
        /// Gets or sets the metadata for the <see cref="SessionInfo.Version"/> property.
        /// </summary>
        public SessionPropertyDescriptor Version { get; set; }

        /// <summary>
        /// Gets or sets a dictionary of detail identifiers to detail descriptors. These properties are top-level session details.
        /// </summary>
        public IDictionary<string, SessionDetailPropertyDescriptor> Details { get; set; }

        /// <summary>
        /// Gets or sets a dictionary of group identifiers to group descriptors. Groups of properties are secondary session details. 
        /// Clients are to extend the API semantics by using or joining session_details records from individual sessions with this
        /// group descriptor map.
        /// </summary>
        public IDictionary<string, SessionDetailPropertyGroupDescriptor> ExtDetails { get; set; }
    }

    /// <summary>
    /// Describes the session properties of the session.
    /// </summary>
    [Newtonsoft.Json.JsonObject(ItemNullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    public class SessionPropertyDescriptor
    {
        /// <summary>
        /// Constructs a new, empty <see cref="SessionPropertyDescriptor"/>.
        /// </summary>
        public SessionPropertyDescriptor()
        {
            // Intentionally left empty.
        }

        /// <summary>
        /// Constructs a new, initialized with the given data.
        /// </summary>
        public SessionPropertyDescriptor(PropertyCapabilities capabilities)
        {
            // PropertyCapabilities is a struct, so the caller's value is copied here and later
            // changes to it are not shared.
            Capabilities = capabilities;
        }

        /// <summary>
        /// Gets or sets the property capabilities.
        /// </summary>
        public PropertyCapabilities Capabilities { get; set; }


        /// <summary>
        /// Gets or sets the property constraints.
        /// </summary>
        public PropertyConstraints Constraints { get; set; }

        /// <summary>
        /// A convenience method for creating a constraint that validates values are a member of <paramref name="knownValues"/>.
        /// </summary>
        public static SessionPropertyDescriptor OfValues(PropertyCapabilities capabilities, IEnumerable<string> knownValues)
        {
            // Enumerates knownValues once and copies it into a new list, so later changes to the
            // source sequence do not reach the constraints. A null sequence throws from the LINQ
            // Cast call. The values stay strings, which matches the rule that String properties
            // list strings. OnlyValues is left false, so the list only suggests values and does
            // not forbid others.
            return new SessionPropertyDescriptor(capabilities)
            {
                Constraints = new PropertyConstraints
                {
                    Values = knownValues.Cast<object>().ToList()
                }
            };
        }


        /// <summary>
        /// A convenience method for creating a constraint that validates that values must be in a given range.
        /// </summary>
        public static SessionPropertyDescriptor OfRange(PropertyCapabilities capabilities, double? min, double? max)
        {
            // Both bounds go into the inclusive Minimum and Maximum, not the exclusive ones. A
            // null bound is stored as a null object, and ItemNullValueHandling.Ignore then leaves
            // it out of the JSON, so that side stays open. A non-null bound is boxed as a plain
            // double. Nothing checks that min is at most max.
            return new SessionPropertyDescriptor(capabilities)
            {
                Constraints = new PropertyConstraints
                {
                    Minimum = min,
                    Maximum = max,
                }
            };
        }
    }
}
