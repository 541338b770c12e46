/*
 * Converts a Configuration to and from a JSON object whose property names are application names
 * and whose values hold each application's description, identity, RDA info, parameter tree,
 * parameters, channels, conversions, error definitions and event definitions. Writing walks the
 * configuration's applications and emits each part, leaving out most fields whose values equal the
 * defaults the reader restores, so omitted fields still round trip. Reading parses each
 * application in one pass over the shared JsonReader, and rewraps failures in JsonException
 * messages that carry the reader path. Parameter groups and conversions are built through deferred
 * delegates because the data they depend on can appear later in the same object. After every
 * application is built, ReadJson checks conversion and parameter references through the finished
 * configuration.
 */
using SELNEVO.Configuration.Builder;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace SELNEVO.Configuration.Json
{
    /// <summary>
    /// A <see cref="JsonConverter"/> that supports serializing and deserializing <see cref="Configuration"/> instances.
    /// </summary>
    public class ConfigurationJsonConverter : JsonConverter<Configuration>
    {
        /// <summary>
        /// Calls ResolveAll on the configuration before any token is written, then emits the whole
        /// configuration as one JSON object of applications. The serializer argument is not used,
        /// so nested values are written straight to the writer rather than through other
        /// converters.
        /// </summary>
        public override void WriteJson(JsonWriter writer, Configuration configuration, JsonSerializer serializer)
        {
            configuration.ResolveAll();

            WriteApplications(writer, configuration.GetApplications());
        }

        /// <summary>
        /// Expects the reader to sit on the StartObject of the applications object, which is where
        /// Json.NET positions it when it calls a converter. existingValue and hasExistingValue are
        /// ignored and a new Configuration is always built. Structural errors come out of
        /// ReadApplications; the three loops below then reject the first reference that names no
        /// conversion or parameter in the built configuration.
        /// </summary>
        public override Configuration ReadJson(JsonReader reader, Type objectType, Configuration existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            var applicationsLookup = ReadApplications(reader);
            // Only the dictionary's values are passed on; its keys served to detect a repeated
            // application name while reading.
            var configuration = Configuration.Create(applicationsLookup.Values);

            // Every parameter must name a conversion the configuration knows. ReadParameters only
            // rejects an absent conv property, so an empty conv string reaches this check as a
            // name to be looked up.
            foreach (var parameter in configuration.GetParameters())
            {
                if (!configuration.HasConversionWithName(parameter.ConversionName))
                {
                    throw new JsonException($"Unresolved conversion name '{parameter.ConversionName}' referenced by parameter '{parameter.Identifier}' ({parameter.ApplicationName})");
                }
            }

            foreach (var eventDef in configuration.GetEventDefinitions())
            {
                foreach (var convName in eventDef.ConversionNames)
                {
                    // Unlike parameters, event definitions may carry null or empty entries in
                    // their convs list; those are skipped and only non-empty names must resolve.
                    // Example: convs ["", "Speed"] only requires a conversion named Speed.
                    if (!string.IsNullOrEmpty(convName) && !configuration.HasConversionWithName(convName))
                    {
                        throw new JsonException($"Unresolved conversion name '{convName}' referenced by event definition {eventDef.Id} ({eventDef.ApplicationName})");
                    }
                }
            }

            // Both identifiers of each error definition must resolve to a parameter, current
            // checked before logged. ReadErrorDefinitions has already rejected null or empty
            // identifiers, so only existence is tested here.
            foreach (var errorDef in configuration.GetErrorDefinitions())
            {
                if (!configuration.HasParameterWithIdentifier(errorDef.CurrentErrorIdentifier))
                {
                    throw new JsonException($"Unresolved parameter identifier '{errorDef.CurrentErrorIdentifier}' referenced by error definition '{errorDef.Name}' ({errorDef.ApplicationName}) as current");
                }

                if (!configuration.HasParameterWithIdentifier(errorDef.LoggedErrorIdentifier))
                {
                    throw new JsonException($"Unresolved parameter identifier '{errorDef.LoggedErrorIdentifier}' referenced by error definition '{errorDef.Name}' ({errorDef.ApplicationName}) as logged");
                }
            }

            return configuration;
        }

        /// <summary>
        /// Wraps one application's parameter dictionary in a ParameterLookup that returns the
        /// parameter for an identifier or throws JsonException when it is absent. Matching uses the
        /// dictionary's default string comparer, so identifiers that differ only in case do not
        /// match.
        /// </summary>
        private static ParameterLookup MakeParameterLookup(IReadOnlyDictionary<string, Parameter> parameters)
        {
            return (parameterIdentifier) =>
            {
                if (parameters.TryGetValue(parameterIdentifier, out var parameter))
                {
                    return parameter;
                }
                else
                {
                    // This is thrown inside the try block of ReadApplications, so it ends up as
                    // the inner exception of a message naming the application and the reader path.
                    throw new JsonException($"Unresolved parameter identifier '{parameterIdentifier}'");
                }
            };
        }

        /// <summary>
        /// Writes one property per application, keyed by its name, in the order GetApplications
        /// returns. ReadApplications rejects a repeated name, so the output only reads back when
        /// the names are distinct.
        /// </summary>
        private static void WriteApplications(JsonWriter writer, IEnumerable<Application> applications)
        {
            writer.WriteStartObject();

            foreach (var application in applications)
            {
                writer.WritePropertyName(application.Name);

                WriteApplication(writer, application);
            }

            writer.WriteEndObject();
        }

        /// <summary>
        /// Emits one application's object and leaves out every section whose source is absent or
        /// empty; each left-out section reads back as its empty default in ReadApplications. The
        /// tree carries parameter identifiers only, while the full parameter definitions go under
        /// parameters.
        /// </summary>
        private static void WriteApplication(JsonWriter writer, Application app)
        {
            writer.WriteStartObject();

            // desc is written only when it differs from the name, because the reader sets an
            // absent desc to the application name. Example: an application named Engine with
            // description Engine writes no desc and reads back with description Engine.
            if (app.Description != app.Name)
            {
                writer.WritePropertyName("desc");
                writer.WriteValue(app.Description);
            }

            // identity and rda are each written only when present; leaving them out gives the
            // reader's null, the same result as an explicit JSON null.
            if (app.HasIdentity)
            {
                writer.WritePropertyName("identity");

                WriteApplicationIdentity(writer, app.Identity);
            }

            if (app.HasRdaInfo)
            {
                writer.WritePropertyName("rda");

                WriteApplicationRda(writer, app.RdaInfo);
            }

            // The tree is written when either the top-level groups or the top-level parameters are
            // non-empty. Its entries name parameters by identifier, and on read they are resolved
            // against this same application's parameters list.
            var childGroups = app.GetChildParameterGroups();
            var childParams = app.GetChildParameters();
            if (childParams.Count > 0 || childGroups.Count > 0)
            {
                writer.WritePropertyName("tree");

                WriteApplicationTree(writer, childGroups, childParams);
            }

            var parameters = app.GetParameters();
            if (parameters.Count > 0)
            {
                writer.WritePropertyName("parameters");

                WriteParameters(writer, parameters);
            }

            var channels = app.GetChannels();
            if (channels.Count > 0)
            {
                writer.WritePropertyName("channels");

                WriteChannels(writer, channels);
            }

            var conversions = app.GetConversions();
            if (conversions.Count > 0)
            {
                writer.WritePropertyName("conversions");

                WriteConversions(writer, conversions);
            }

            var errorDefinitions = app.GetErrorDefinitions();
            if (errorDefinitions.Count > 0)
            {
                writer.WritePropertyName("errors");

                WriteErrorDefinitions(writer, errorDefinitions);
            }

            var eventDefinitions = app.GetEventDefinitions();
            if (eventDefinitions.Count > 0)
            {
                writer.WritePropertyName("events");

                WriteEventDefinitions(writer, eventDefinitions);
            }

            writer.WriteEndObject();
        }

        /// <summary>
        /// Writes the root of the parameter hierarchy as an object with optional groups and params
        /// arrays. params holds identifiers only; ReadApplicationTree reads each array back and
        /// leaves an absent one empty.
        /// </summary>
        private static void WriteApplicationTree(JsonWriter writer, IReadOnlyCollection<ParameterGroup> childGroups, IReadOnlyCollection<Parameter> childParameters)
        {
            writer.WriteStartObject();

            if (childGroups.Count > 0)
            {
                writer.WritePropertyName("groups");

                WriteParameterGroups(writer, childGroups);
            }

            if (childParameters.Count > 0)
            {
                writer.WritePropertyName("params");

                writer.WriteStartArray();

                foreach (var parameter in childParameters)
                {
                    writer.WriteValue(parameter.Identifier);
                }

                writer.WriteEndArray();
            }

            writer.WriteEndObject();
        }

        /// <summary>
        /// Reads the top-level object one application at a time: collects its properties in any
        /// order, fills defaults for those left out, and only then resolves the tree against the
        /// parameters, so tree may come before or after parameters in the JSON. Unknown properties
        /// are skipped. Returns the applications keyed by name.
        /// </summary>
        private static IDictionary<string, Application> ReadApplications(JsonReader reader)
        {
            if (reader.TokenType != JsonToken.StartObject)
            {
                throw reader.UnexpectedTokenException(JsonToken.StartObject);
            }

            var applications = new Dictionary<string, Application>();

            // Each pass consumes one application property and its object value; the loop stops on
            // the first token that is not a property name, which the check after the loop requires
            // to be the closing EndObject.
            while (reader.Read() && reader.TokenType == JsonToken.PropertyName)
            {
                var name = (string)reader.Value;

                // A repeated application name is rejected before its value is read, so the first
                // definition is never overwritten. This throw is outside the try block and
                // therefore is not rewrapped with the path.
                if (applications.ContainsKey(name))
                {
                    throw new JsonException("application '" + name + "' defined more than once");
                }

                // Any JsonException from within this application is rewrapped with its name and
                // the reader path, giving chains such as a mask error inside a parameter error
                // inside this application error.
                try
                {
                    if (!reader.Read() || reader.TokenType != JsonToken.StartObject)
                    {
                        throw reader.UnexpectedTokenException(JsonToken.StartObject);
                    }

                    // These locals stay null until their property is seen; the null checks after
                    // the loop tell an absent property from a present one and substitute defaults.
                    // A property given twice keeps its last value.
                    string description = null;
                    ApplicationIdentity identity = null;
                    ApplicationRda rdaInfo = null;
                    IList<string> childParameterIdentifiers = null;
                    IList<DeferredParameterGroup> deferredChildGroups = null;
                    IReadOnlyCollection<Channel> channels = null;
                    IReadOnlyCollection<Parameter> parameters = null;
                    IReadOnlyCollection<Conversion> conversions = null;
                    IReadOnlyCollection<ErrorDefinition> errorDefinitions = null;
                    IReadOnlyCollection<EventDefinition> eventDefinitions = null;

                    while (reader.ReadPropertyName(out var pn))
                    {
                        switch (pn)
                        {
                            case "desc":
                                description = reader.ReadStringValue();
                                break;

                            case "identity":
                                identity = ReadApplicationIdentity(reader);
                                break;

                            case "rda":
                                rdaInfo = ReadApplicationRda(reader);
                                break;

                            case "tree":
                                // Only identifiers and deferred group builders are captured here,
                                // because this application's parameters property may not have been
                                // read yet.
                                ReadApplicationTree(reader, out deferredChildGroups, out childParameterIdentifiers);
                                break;

                            case "parameters":
                                parameters = ReadParameters(reader, name);
                                break;

                            case "channels":
                                channels = ReadChannels(reader);
                                break;

                            case "conversions":
                                conversions = ReadConversions(reader, name);
                                break;

                            case "errors":
                                errorDefinitions = ReadErrorDefinitions(reader, name);
                                break;

                            case "events":
                                eventDefinitions = ReadEventDefinitions(reader, name);
                                break;

                            // Unknown properties are skipped together with their whole value,
                            // nested objects and arrays included.
                            default:
                                reader.Skip();
                                break;
                        }
                    }

                    if (reader.TokenType != JsonToken.EndObject)
                    {
                        throw reader.UnexpectedTokenException(JsonToken.EndObject);
                    }

                    if (description == null)
                    {
                        description = name;
                    }

                    // The remaining collections default to empty immutable lists so the resolution
                    // steps and Application.Create below never receive null.
                    if (childParameterIdentifiers == null)
                    {
                        childParameterIdentifiers = ImmutableList<string>.Empty;
                    }

                    if (deferredChildGroups == null)
                    {
                        deferredChildGroups = ImmutableList<DeferredParameterGroup>.Empty;
                    }

                    if (parameters == null)
                    {
                        parameters = ImmutableList<Parameter>.Empty;
                    }

                    if (channels == null)
                    {
                        channels = ImmutableList<Channel>.Empty;
                    }

                    if (conversions == null)
                    {
                        conversions = ImmutableList<Conversion>.Empty;
                    }

                    if (errorDefinitions == null)
                    {
                        errorDefinitions = ImmutableList<ErrorDefinition>.Empty;
                    }

                    if (eventDefinitions == null)
                    {
                        eventDefinitions = ImmutableList<EventDefinition>.Empty;
                    }

                    // The lookup is built from this application's own parameters, so its tree can
                    // only reference identifiers defined under its own parameters property.
                    // ToDictionary throws ArgumentException on a repeated identifier; that is not
                    // a JsonException, so the catch below does not rewrap it.
                    var parameterLookup = MakeParameterLookup(parameters.ToDictionary((p) => p.Identifier));

                    // Invoking each deferred group now builds its whole subtree, resolving every
                    // nested identifier through the lookup; an unknown identifier throws
                    // JsonException from the lookup.
                    var childGroups = deferredChildGroups.Select(dg => dg(parameterLookup)).ToList().AsReadOnly();

                    var childParams = childParameterIdentifiers.Select(i => parameterLookup(i)).ToList();

                    // The parameters list is not an argument here; it reaches the application only
                    // through the groups and child parameters resolved from it above.
                    applications[name] = Application.Create(
                        name,
                        description,
                        identity,
                        rdaInfo,
                        childGroups,
                        childParams,
                        channels,
                        conversions,
                        errorDefinitions,
                        eventDefinitions
                    );
                }
                catch (JsonException e)
                {
                    throw new JsonException($"Failed to parse application '{name}' at {reader.Path}", e);
                }
            }

            // The outer loop ends on the first non-property token; anything other than the closing
            // brace of the applications object is rejected.
            if (reader.TokenType != JsonToken.EndObject)
            {
                throw reader.UnexpectedTokenException(JsonToken.EndObject);
            }

            return applications;
        }

        /// <summary>
        /// Both out lists are set to empty before anything is read, so a JSON null, an empty object
        /// or an absent array each leave them empty rather than null.
        /// </summary>
        private static void ReadApplicationTree(JsonReader reader, out IList<DeferredParameterGroup> deferredChildGroups, out IList<string> childParameterIdentifiers)
        {
            deferredChildGroups = ImmutableList<DeferredParameterGroup>.Empty;
            childParameterIdentifiers = ImmutableList<string>.Empty;

            // Unlike ReadApplications, which is entered already on its StartObject, this and the
            // other section readers start before the value and must read one token to reach it.
            reader.Read();

            if (reader.TokenType == JsonToken.Null)
            {
                return;
            }

            if (reader.TokenType != JsonToken.StartObject)
            {
                throw reader.UnexpectedTokenException(JsonToken.StartObject);
            }

            while (reader.ReadPropertyName(out var pn))
            {
                switch (pn)
                {
                    case "groups":
                        deferredChildGroups = ReadDeferredParameterGroups(reader);
                        break;

                    case "params":
                        // params is a flat list of identifiers; resolving them waits for the
                        // lookup built in ReadApplications.
                        childParameterIdentifiers = reader.ReadStringArray();
                        break;

                    default:
                        reader.Skip();
                        break;
                }
            }

            if (reader.TokenType != JsonToken.EndObject)
            {
                throw reader.UnexpectedTokenException(JsonToken.EndObject);
            }
        }

        /// <summary>
        /// Writes commsPath as-is and the version id as eight uppercase hex digits, the form
        /// ReadApplicationIdentity validates. Example: version 0x1A2B is written as 00001A2B.
        /// </summary>
        private static void WriteApplicationIdentity(JsonWriter writer, ApplicationIdentity identity)
        {
            writer.WriteStartObject();

            writer.WritePropertyName("commsPath");
            writer.WriteValue(identity.CommsPath);

            writer.WritePropertyName("applicationVersionId");
            writer.WriteValue(identity.ApplicationVersionId.Value.ToString("X8"));

            writer.WriteEndObject();
        }

        /// <summary>
        /// Returns null for a JSON null; otherwise both commsPath and applicationVersionId are
        /// required. Any JsonException inside is rewrapped with the reader path.
        /// </summary>
        private static ApplicationIdentity ReadApplicationIdentity(JsonReader reader)
        {
            try
            {
                reader.Read();

                if (reader.TokenType == JsonToken.Null)
                {
                    return null;
                }

                if (reader.TokenType != JsonToken.StartObject)
                {
                    throw reader.UnexpectedTokenException(JsonToken.StartObject);
                }

                string commsPath = null;
                string applicationVersionId = null;

                while (reader.ReadPropertyName(out var pn))
                {
                    switch (pn)
                    {
                        case "commsPath":
                            commsPath = reader.ReadStringValue();
                            break;

                        case "applicationVersionId":
                            applicationVersionId = reader.ReadStringValue();
                            break;

                        default:
                            reader.Skip();
                            break;
                    }
                }

                if (reader.TokenType != JsonToken.EndObject)
                {
                    throw reader.UnexpectedTokenException(JsonToken.EndObject);
                }

                if (commsPath == null)
                {
                    throw new JsonException("commsPath property is undefined");
                }

                if (applicationVersionId == null)
                {
                    throw new JsonException("applicationVersionId property is undefined");
                }

                // The pattern admits exactly eight hex digits in either case, so the parse below
                // sees at most eight hex digits, which always fit 32 bits. Example: ffffffff
                // parses to 4294967295, while 1A2B is rejected for having only four digits even
                // though it would parse.
                if (!Regex.IsMatch(applicationVersionId, "^[A-Fa-f0-9]{8}$"))
                {
                    throw new JsonException("applicationVersionId property is not 8-character hex");
                }

                var versionIdUInt = uint.Parse(applicationVersionId, NumberStyles.HexNumber);

                return new ApplicationIdentity(commsPath, versionIdUInt);
            }
            catch (JsonException e)
            {
                throw new JsonException("Failed to parse application identity at " + reader.Path, e);
            }
        }

        /// <summary>
        /// Writes ownerId as a number and support as the string JsonEnums gives for the RdaSupport
        /// value; ReadApplicationRda requires both.
        /// </summary>
        private static void WriteApplicationRda(JsonWriter writer, ApplicationRda rdaInfo)
        {
            writer.WriteStartObject();

            writer.WritePropertyName("ownerId");
            writer.WriteValue(rdaInfo.OwnerId);

            writer.WritePropertyName("support");
            writer.WriteValue(JsonEnums.WriteRdaSupport(rdaInfo.RdaSupport));

            writer.WriteEndObject();
        }

        /// <summary>
        /// As with the identity reader, a JSON null gives null and both fields are mandatory; the
        /// nullable locals tell an absent ownerId apart from an explicit 0.
        /// </summary>
        private static ApplicationRda ReadApplicationRda(JsonReader reader)
        {
            try
            {
                reader.Read();

                if (reader.TokenType == JsonToken.Null)
                {
                    return null;
                }

                if (reader.TokenType != JsonToken.StartObject)
                {
                    throw reader.UnexpectedTokenException(JsonToken.StartObject);
                }

                uint? ownerId = null;
                RdaSupport? rdaSupport = null;

                while (reader.ReadPropertyName(out var pn))
                {
                    switch (pn)
                    {
                        case "ownerId":
                            ownerId = reader.ReadUIntValue();
                            break;

                        case "support":
                            rdaSupport = JsonEnums.ReadRdaSupport(reader.ReadStringValue());
                            break;

                        default:
                            reader.Skip();
                            break;
                    }
                }

                if (reader.TokenType != JsonToken.EndObject)
                {
                    throw reader.UnexpectedTokenException(JsonToken.EndObject);
                }

                if (!ownerId.HasValue)
                {
                    throw new JsonException("ownerId property is undefined");
                }

                if (!rdaSupport.HasValue)
                {
                    throw new JsonException("support property is undefined");
                }

                return new ApplicationRda(ownerId.Value, rdaSupport.Value);
            }
            catch (JsonException e)
            {
                throw new JsonException("Failed to parse application RDA at " + reader.Path, e);
            }
        }

        /// <summary>
        /// Groups are written depth first: each group object nests its child groups under groups
        /// before listing its own parameter identifiers, mirroring the recursion in
        /// ReadDeferredParameterGroups.
        /// </summary>
        private static void WriteParameterGroups(JsonWriter writer, IEnumerable<ParameterGroup> groups)
        {
            writer.WriteStartArray();

            foreach (var group in groups)
            {
                WriteParameterGroup(writer, group);
            }

            writer.WriteEndArray();
        }

        /// <summary>
        /// id and desc are always written and empty child lists are left out; the reader turns an
        /// absent groups or params back into an empty list.
        /// </summary>
        private static void WriteParameterGroup(JsonWriter writer, ParameterGroup group)
        {
            writer.WriteStartObject();

            writer.WritePropertyName("id");
            writer.WriteValue(group.Identifier);

            writer.WritePropertyName("desc");
            writer.WriteValue(group.Description);

            var childGroups = group.GetChildParameterGroups();
            if (childGroups.Count > 0)
            {
                writer.WritePropertyName("groups");

                WriteParameterGroups(writer, childGroups);
            }

            var childParameters = group.GetChildParameters();
            if (childParameters.Count > 0)
            {
                writer.WritePropertyName("params");

                writer.WriteStartArray();

                foreach (var parameter in childParameters)
                {
                    writer.WriteValue(parameter.Identifier);
                }

                writer.WriteEndArray();
            }

            writer.WriteEndObject();
        }

        /// <summary>
        /// Reads an array of group objects into delegates rather than groups, because group members
        /// are identifiers that can only be resolved once the application's parameters are known.
        /// Nested groups recurse into this same method, giving a tree of delegates that is realised
        /// in one pass when the root delegates are invoked.
        /// </summary>
        private static IList<DeferredParameterGroup> ReadDeferredParameterGroups(JsonReader reader)
        {
            // A groups value must be an array; unlike the section readers, a JSON null is not
            // accepted here.
            if (!reader.Read() || reader.TokenType != JsonToken.StartArray)
            {
                throw reader.UnexpectedTokenException(JsonToken.StartArray);
            }

            var result = new List<DeferredParameterGroup>();

            // One group object is consumed per pass; the loop stops on the first token that is not
            // StartObject, which must then be the array's EndArray.
            while (reader.Read() && reader.TokenType == JsonToken.StartObject)
            {
                string identifier = null;
                string description = null;
                IList<DeferredParameterGroup> deferredChildGroups = null;
                IList<string> parameterIdentifiers = null;

                while (reader.ReadPropertyName(out var pn))
                {
                    switch (pn)
                    {
                        case "id":
                            identifier = reader.ReadStringValue();
                            break;

                        case "desc":
                            description = reader.ReadStringValue();
                            break;

                        case "groups":
                            deferredChildGroups = ReadDeferredParameterGroups(reader);
                            break;

                        case "params":
                            parameterIdentifiers = reader.ReadStringArray();
                            break;

                        default:
                            reader.Skip();
                            break;
                    }
                }

                if (reader.TokenType != JsonToken.EndObject)
                {
                    throw reader.UnexpectedTokenException(JsonToken.EndObject);
                }

                // id is required but may be empty, since only null is tested; an absent desc
                // becomes an empty string.
                if (identifier == null)
                {
                    throw new JsonException("id property is undefined");
                }

                if (description == null)
                {
                    description = "";
                }

                if (deferredChildGroups == null)
                {
                    deferredChildGroups = ImmutableList<DeferredParameterGroup>.Empty;
                }

                if (parameterIdentifiers == null)
                {
                    parameterIdentifiers = ImmutableList<string>.Empty;
                }

                // The lambda captures locals declared inside the loop body, so each delegate keeps
                // its own group's values. Each call builds new ParameterGroup and list instances,
                // resolving the child groups before the group's own parameter identifiers because
                // arguments are evaluated left to right.
                result.Add((ParameterLookup parameterLookup) =>
                {
                    return ParameterGroup.Create(
                        identifier,
                        description,
                        deferredChildGroups.Select(dg => dg(parameterLookup)).ToList(),
                        parameterIdentifiers.Select(i => parameterLookup(i)).ToList()
                    );
                });
            }

            if (reader.TokenType != JsonToken.EndArray)
            {
                throw reader.UnexpectedTokenException(JsonToken.EndArray);
            }

            return result;
        }

        private static void WriteParameters(JsonWriter writer, IEnumerable<Parameter> parameters)
        {
            writer.WriteStartArray();

            foreach (var parameter in parameters)
            {
                WriteParameter(writer, parameter);
            }

            writer.WriteEndArray();
        }

        /// <summary>
        /// Writes one parameter object, leaving out each optional field whose value matches the
        /// reader's default so it reads back unchanged. id, name, desc and conv are always written
        /// because ReadParameters requires them.
        /// </summary>
        private static void WriteParameter(JsonWriter writer, Parameter parameter)
        {
            writer.WriteStartObject();

            // Type is written only when it is not StandardParameter, because the reader defaults a missing
            // type to StandardParameter.
            if (parameter.Type != ParameterType.StandardParameter)
            {
                writer.WritePropertyName("type");
                writer.WriteValue(JsonEnums.WriteParameterType(parameter.Type));
            }

            writer.WritePropertyName("id");
            writer.WriteValue(parameter.Identifier);

            writer.WritePropertyName("name");
            writer.WriteValue(parameter.Name);

            writer.WritePropertyName("desc");
            writer.WriteValue(parameter.Description);

            var minValue = parameter.MinimumValue;
            var maxValue = parameter.MaximumValue;
            // min and max travel as a pair and are left out only when both are zero, each reader
            // default being 0. Example: min 0 and max 100 writes both; min 0 and max 0 writes
            // neither, and both read back as 0.
            if (minValue != 0.0 || maxValue != 0.0)
            {
                writer.WritePropertyName("min");
                writer.WriteValue(parameter.MinimumValue);

                writer.WritePropertyName("max");
                writer.WriteValue(parameter.MaximumValue);
            }

            // Warning limits are compared with the plain limits rather than with zero, because the
            // reader defaults an absent warnMin to min and warnMax to max. Example: min 0, max
            // 100, warnMin 0, warnMax 90 writes only warnMax; with min and max both 0 and warnMin
            // 5, warnMin is written alone and reads back as 5.
            if (parameter.WarningMinimumValue != minValue)
            {
                writer.WritePropertyName("warnMin");
                writer.WriteValue(parameter.WarningMinimumValue);
            }

            if (parameter.WarningMaximumValue != maxValue)
            {
                writer.WritePropertyName("warnMax");
                writer.WriteValue(parameter.WarningMaximumValue);
            }

            // The format and unit overrides are written only when non-null, and the reader leaves
            // them null when absent.
            var formatOverride = parameter.FormatOverride;
            if (formatOverride != null)
            {
                writer.WritePropertyName("format");
                writer.WriteValue(formatOverride);
            }

            var unitOverride = parameter.UnitOverride;
            if (unitOverride != null)
            {
                writer.WritePropertyName("unit");
                writer.WriteValue(unitOverride);
            }

            // The reader defaults a missing byte order to LittleEndian, so only other orders are
            // written.
            if (parameter.ByteOrder != ByteOrder.LittleEndian)
            {
                writer.WritePropertyName("byteOrder");
                writer.WriteValue(JsonEnums.WriteByteOrder(parameter.ByteOrder));
            }

            // offset is left out at 0.0, the value an absent offset reads back as.
            var offsetValue = parameter.OffsetValue;
            if (offsetValue != 0.0)
            {
                writer.WritePropertyName("offset");
                writer.WriteValue(offsetValue);
            }

            // Masks are written as unpadded lowercase hex strings and read back with a 32-bit hex
            // parse; a zero mask is left out and reads back as 0. Example: 0x0000FF00 is written
            // as ff00.
            var dataBitMask = parameter.DataBitMask;
            if (dataBitMask != 0)
            {
                writer.WritePropertyName("mask");
                writer.WriteValue(dataBitMask.ToString("x"));
            }

            var errorBitMask = parameter.ErrorBitMask;
            if (errorBitMask != 0)
            {
                writer.WritePropertyName("errorMask");
                writer.WriteValue(errorBitMask.ToString("x"));
            }

            // shift is left out at 0, which is also what an absent or null shift becomes on read.
            var bitShift = parameter.BitShift;
            if (bitShift != 0)
            {
                writer.WritePropertyName("shift");
                writer.WriteValue(bitShift);
            }

            /* Don't write the application name. It can be implied from
             * the hierarchy.
             */

            writer.WritePropertyName("conv");
            // conv is written unconditionally because ReadParameters rejects a parameter without
            // it, and ReadJson then requires the name to match a conversion in the configuration.
            writer.WriteValue(parameter.ConversionName);

            // Channel ids are written only when the parameter reports channels; an absent channels
            // array reads back as an empty list.
            if (parameter.HasChannels)
            {
                var ids = parameter.ChannelIds;

                writer.WritePropertyName("channels");

                writer.WriteStartArray();

                foreach (var id in ids)
                {
                    writer.WriteValue(id);
                }

                writer.WriteEndArray();
            }

            // func is written only when there is a function; leaving it out gives the reader's
            // null.
            if (parameter.HasFunction)
            {
                writer.WritePropertyName("func");

                WriteParameterFunction(writer, parameter.Function);
            }

            writer.WriteEndObject();
        }

        /// <summary>
        /// C# functions are written as a bare string and other languages as an object with lang and
        /// code. ReadParameterFunction maps a bare string back to C#, and also treats an object
        /// without lang as C#.
        /// </summary>
        private static void WriteParameterFunction(JsonWriter writer, ParameterFunction function)
        {
            if (function.LanguageType == FunctionLanguageType.CSharp)
            {
                writer.WriteValue(function.FunctionCode);
            }
            else
            {
                writer.WriteStartObject();

                writer.WritePropertyName("lang");
                writer.WriteValue(JsonEnums.WriteFunctionLanguageType(function.LanguageType));

                writer.WritePropertyName("code");

                writer.WriteValue(function.FunctionCode);

                writer.WriteEndObject();
            }
        }

        /// <summary>
        /// Reads one application's parameters array and stamps each parameter with applicationName,
        /// since the JSON leaves it out. A JSON null gives an empty list. Each object needs
        /// non-empty id, name and desc and a conv property; the optional fields take the defaults
        /// that WriteParameter leaves out.
        /// </summary>
        private static IReadOnlyCollection<Parameter> ReadParameters(JsonReader reader, string applicationName)
        {
            reader.Read();

            if (reader.TokenType == JsonToken.Null)
            {
                return ImmutableList<Parameter>.Empty;
            }

            if (reader.TokenType != JsonToken.StartArray)
            {
                throw reader.UnexpectedTokenException(JsonToken.StartArray);
            }

            var result = new List<Parameter>();

            try
            {
                // One parameter object per pass; the loop stops on the first non-object token,
                // which must be the EndArray checked after the try block.
                while (reader.Read() && reader.TokenType == JsonToken.StartObject)
                {
                    // type and byteOrder start at their defaults rather than null, so an absent
                    // property needs no later fill-in; the other optional fields are nullable to
                    // mark absence.
                    ParameterType type = ParameterType.StandardParameter;
                    string id = null;
                    string name = null;
                    string description = null;
                    double? minValue = null;
                    double? maxValue = null;
                    double? warningMinValue = null;
                    double? warningMaxValue = null;
                    string formatOverride = null;
                    string unitOverride = null;
                    ByteOrder byteOrder = ByteOrder.LittleEndian;
                    double? offsetValue = null;
                    string dataBitMaskString = null;
                    string errorBitMaskString = null;
                    short? shift = null;
                    string conversionName = null;
                    List<uint> channels = null;
                    ParameterFunction function = null;

                    while (reader.ReadPropertyName(out var pn))
                    {
                        switch (pn)
                        {
                            case "type":
                                type = JsonEnums.ReadParameterType(reader.ReadStringValue());
                                break;

                            case "id":
                                id = reader.ReadStringValue();
                                break;

                            case "name":
                                name = reader.ReadStringValue();
                                break;

                            case "desc":
                                description = reader.ReadStringValue();
                                break;

                            case "min":
                                minValue = reader.ReadDoubleValue();
                                break;

                            case "max":
                                maxValue = reader.ReadDoubleValue();
                                break;

                            case "warnMin":
                                warningMinValue = reader.ReadDoubleValue();
                                break;

                            case "warnMax":
                                warningMaxValue = reader.ReadAsDouble();
                                break;

                            case "format":
                                formatOverride = reader.ReadStringValue();
                                break;

                            case "unit":
                                unitOverride = reader.ReadStringValue();
                                break;

                            case "byteOrder":
                                byteOrder = JsonEnums.ReadByteOrder(reader.ReadStringValue());
                                break;

                            case "offset":
                                offsetValue = reader.ReadDoubleValue();
                                break;

                            case "mask":
                                dataBitMaskString = reader.ReadStringValue();
                                break;

                            case "errorMask":
                                errorBitMaskString = reader.ReadStringValue();
                                break;

                            case "shift":
                                // An absent or null shift value falls back to 0 through the
                                // null-coalescing operator before the cast to short.
                                shift = (short)(reader.ReadIntValue() ?? default(short));
                                break;

                            case "conv":
                                conversionName = reader.ReadStringValue();
                                break;

                            case "channels":
                                channels = reader.ReadUIntArray();
                                break;

                            case "func":
                                function = ReadParameterFunction(reader);
                                break;

                            default:
                                reader.Skip();
                                break;
                        }
                    }

                    if (reader.TokenType != JsonToken.EndObject)
                    {
                        throw reader.UnexpectedTokenException(JsonToken.EndObject);
                    }

                    // id, name and desc are rejected when empty as well as when absent, while conv
                    // only has to be present; whether its name resolves is checked later in
                    // ReadJson.
                    if (string.IsNullOrEmpty(id))
                    {
                        throw new JsonException("id property is undefined / empty");
                    }

                    if (string.IsNullOrEmpty(name))
                    {
                        throw new JsonException("name property is undefined / empty");
                    }

                    if (string.IsNullOrEmpty(description))
                    {
                        throw new JsonException("desc property is undefined / empty");
                    }

                    if (conversionName == null)
                    {
                        throw new JsonException("conv property is undefined");
                    }

                    if (!minValue.HasValue)
                    {
                        minValue = 0.0;
                    }

                    if (!maxValue.HasValue)
                    {
                        maxValue = 0.0;
                    }

                    // The warning limits default to the already defaulted min and max, so an
                    // absent warning limit equals its plain limit. Example: max 50 with no warnMax
                    // gives warnMax 50.
                    if (!warningMinValue.HasValue)
                    {
                        warningMinValue = minValue;
                    }

                    if (!warningMaxValue.HasValue)
                    {
                        warningMaxValue = maxValue;
                    }

                    if (!offsetValue.HasValue)
                    {
                        offsetValue = 0.0;
                    }

                    if (!shift.HasValue)
                    {
                        shift = 0;
                    }

                    uint dataBitMask;
                    if (dataBitMaskString != null)
                    {
                        // The mask must parse as hex into a uint under the invariant culture;
                        // non-hex characters or more than eight significant hex digits fail here.
                        // Example: ff00 gives 65280.
                        if (!uint.TryParse(dataBitMaskString, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out dataBitMask))
                        {
                            throw new JsonException("mask property is not 32-bit hex");
                        }
                    }
                    else
                    {
                        dataBitMask = 0;
                    }

                    uint errorBitMask;
                    if (errorBitMaskString != null)
                    {
                        if (!uint.TryParse(errorBitMaskString, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out errorBitMask))
                        {
                            throw new JsonException("errorMask property is not 32-bit hex");
                        }
                    }
                    else
                    {
                        errorBitMask = 0;
                    }

                    // Channels default to a new empty List<uint>, matching the declared type of
                    // the local.
                    if (channels == null)
                    {
                        channels = new List<uint>(0);
                    }

                    // applicationName comes from the enclosing application's key, not from the
                    // parameter object.
                    result.Add(Parameter.Create(
                        type,
                        id,
                        name,
                        description,
                        applicationName,
                        minValue.Value,
                        maxValue.Value,
                        warningMinValue.Value,
                        warningMaxValue.Value,
                        formatOverride,
                        unitOverride,
                        byteOrder,
                        offsetValue.Value,
                        dataBitMask,
                        errorBitMask,
                        shift.Value,
                        conversionName,
                        channels,
                        function
                    ));
                }
            }
            catch (JsonException e)
            {
                // Rewraps any failure with the reader path, which by then points into the failing
                // parameter object.
                throw new JsonException($"Failed to parse parameter at {reader.Path}", e);
            }

            if (reader.TokenType != JsonToken.EndArray)
            {
                throw reader.UnexpectedTokenException(JsonToken.EndArray);
            }

            return result.AsReadOnly();
        }

        /// <summary>
        /// Accepts three shapes for func: null for no function, a string taken as C# code, or an
        /// object with a required code and an optional lang. Every failure is rewrapped with the
        /// reader path.
        /// </summary>
        private static ParameterFunction ReadParameterFunction(JsonReader reader)
        {
            try
            {
                reader.Read();

                if (reader.TokenType == JsonToken.Null)
                {
                    // No function
                    return null;
                }
                else if (reader.TokenType == JsonToken.String)
                {
                    // C# function
                    return ParameterFunction.Create(FunctionLanguageType.CSharp, (string)reader.Value);
                }
                else if (reader.TokenType == JsonToken.StartObject)
                {
                    string functionCode = null;
                    // lang defaults to C#, so an object holding only code is equivalent to the
                    // bare-string form.
                    var langType = FunctionLanguageType.CSharp;

                    while (reader.ReadPropertyName(out var pn))
                    {
                        switch (pn)
                        {
                            case "code":
                                functionCode = reader.ReadStringValue();
                                break;

                            case "lang":
                                langType = JsonEnums.ReadFunctionLanguageType(reader.ReadStringValue());
                                break;

                            default:
                                reader.Skip();
                                break;
                        }
                    }

                    if (reader.TokenType != JsonToken.EndObject)
                    {
                        throw reader.UnexpectedTokenException(JsonToken.EndObject);
                    }

                    if (functionCode == null)
                    {
                        throw new JsonException("code property is undefined");
                    }

                    return ParameterFunction.Create(langType, functionCode);
                }
                else
                {
                    // Numbers, booleans and arrays all land here and are reported as an unexpected
                    // token where an object was expected.
                    throw reader.UnexpectedTokenException(JsonToken.StartObject);
                }
            }
            catch (JsonException e)
            {
                throw new JsonException("Failed to parse parameter function at " + reader.Path, e);
            }
        }

        private static void WriteChannels(JsonWriter writer, IEnumerable<Channel> channels)
        {
            writer.WriteStartArray();

            foreach (var channel in channels)
            {
                WriteChannel(writer, channel);
            }

            writer.WriteEndArray();
        }

        /// <summary>
        /// id is always written; name is written only when the channel does not report a default
        /// name, and the reader rebuilds an absent name from the id in uppercase hex.
        /// </summary>
        private static void WriteChannel(JsonWriter writer, Channel channel)
        {
            writer.WriteStartObject();

            writer.WritePropertyName("id");
            writer.WriteValue(channel.Id);

            if (!channel.HasDefaultName())
            {
                writer.WritePropertyName("name");
                writer.WriteValue(channel.Name);
            }

            // Source, type and interval are each written only when they differ from the defaults
            // the reader applies (Periodic, Double64Bit and 0), so defaults round trip without being
            // stored.
            if (channel.DataSource != ChannelDataSource.Periodic)
            {
                writer.WritePropertyName("source");
                writer.WriteValue(JsonEnums.WriteChannelDataSource(channel.DataSource));
            }

            if (channel.DataType != DataType.Double64Bit)
            {
                writer.WritePropertyName("type");
                writer.WriteValue(JsonEnums.WriteDataType(channel.DataType));
            }

            if (channel.Interval != 0)
            {
                writer.WritePropertyName("interval");
                writer.WriteValue(channel.Interval);
            }

            writer.WriteEndObject();
        }

        /// <summary>
        /// Reads the channels array. Each channel needs an id; an absent name becomes the id in
        /// hex, type Double64Bit, source Periodic and interval 0. A JSON null gives an empty list.
        /// </summary>
        private static IReadOnlyCollection<Channel> ReadChannels(JsonReader reader)
        {
            reader.Read();

            if (reader.TokenType == JsonToken.Null)
            {
                return ImmutableList<Channel>.Empty;
            }

            if (reader.TokenType != JsonToken.StartArray)
            {
                throw reader.UnexpectedTokenException(JsonToken.StartArray);
            }

            var result = new List<Channel>();

            try
            {
                while (reader.Read() && reader.TokenType == JsonToken.StartObject)
                {
                    uint? id = null;
                    string name = null;
                    ChannelDataSource? dataSource = null;
                    DataType? dataType = null;
                    long? interval = null;

                    while (reader.ReadPropertyName(out var pn))
                    {
                        switch (pn)
                        {
                            case "id":
                                id = reader.ReadUIntValue();
                                break;

                            case "name":
                                name = reader.ReadStringValue();
                                break;

                            case "source":
                                dataSource = JsonEnums.ReadChannelDataSource(reader.ReadStringValue());
                                break;

                            case "type":
                                dataType = JsonEnums.ReadDataType(reader.ReadStringValue());
                                break;

                            case "interval":
                                interval = reader.ReadLongValue();
                                break;

                            default:
                                reader.Skip();
                                break;
                        }
                    }

                    if (reader.TokenType != JsonToken.EndObject)
                    {
                        throw reader.UnexpectedTokenException(JsonToken.EndObject);
                    }

                    if (!id.HasValue)
                    {
                        throw new JsonException("id property is undefined");
                    }

                    if (name == null)
                    {
                        // X4 pads to four uppercase digits but does not truncate. Example: id 26
                        // gives 001A, and id 70000 gives 11170.
                        name = id.Value.ToString("X4");
                    }

                    if (!dataType.HasValue)
                    {
                        dataType = DataType.Double64Bit;
                    }

                    if (!dataSource.HasValue)
                    {
                        dataSource = ChannelDataSource.Periodic;
                    }

                    if (!interval.HasValue)
                    {
                        interval = 0;
                    }

                    // The last two arguments are always false, so neither value is read from the
                    // JSON or written by WriteChannel.
                    result.Add(Channel.Create(id.Value, name, interval.Value, dataType.Value, dataSource.Value, false, false));
                }
            }
            catch (JsonException e)
            {
                throw new JsonException($"Failed to parse channel at {reader.Path}", e);
            }

            if (reader.TokenType != JsonToken.EndArray)
            {
                throw reader.UnexpectedTokenException(JsonToken.EndArray);
            }

            return result.AsReadOnly();
        }

        private static void WriteConversions(JsonWriter writer, IEnumerable<Conversion> conversions)
        {
            writer.WriteStartArray();

            foreach (var conversion in conversions)
            {
                WriteConversion(writer, conversion);
            }

            writer.WriteEndArray();
        }

        /// <summary>
        /// Writes name, unit and format for every conversion, then one block named after the
        /// conversion's kind. A conversion of none of the four kinds gets no block and reads back
        /// as the identity rational conversion.
        /// </summary>
        private static void WriteConversion(JsonWriter writer, Conversion conversion)
        {
            writer.WriteStartObject();

            writer.WritePropertyName("name");
            writer.WriteValue(conversion.Name);

            writer.WritePropertyName("unit");
            writer.WriteValue(conversion.Unit);

            writer.WritePropertyName("format");
            writer.WriteValue(conversion.Format);

            if (conversion is RationalConversion rationalConversion)
            {
                // The rational block is left out for the coefficients 0, 1, 0, 0, 0, 1, which are
                // exactly what OneToOneConversionDef supplies for a conversion with no kind block.
                // Any other set writes all six in order C1 to C6. Example: 0, 2, 0, 0, 0, 1 is
                // written in full.
                if (rationalConversion.C1 != 0.0 || rationalConversion.C2 != 1.0 || rationalConversion.C3 != 0.0 || rationalConversion.C4 != 0.0 || rationalConversion.C5 != 0.0 || rationalConversion.C6 != 1.0)
                {
                    writer.WritePropertyName("rational");

                    writer.WriteStartObject();

                    writer.WritePropertyName("coeffs");
                    writer.WriteStartArray();
                    writer.WriteValue(rationalConversion.C1);
                    writer.WriteValue(rationalConversion.C2);
                    writer.WriteValue(rationalConversion.C3);
                    writer.WriteValue(rationalConversion.C4);
                    writer.WriteValue(rationalConversion.C5);
                    writer.WriteValue(rationalConversion.C6);
                    writer.WriteEndArray();

                    writer.WriteEndObject();
                }
            }
            else if (conversion is TableConversion tableConversion)
            {
                writer.WritePropertyName("table");

                writer.WriteStartObject();

                writer.WritePropertyName("raw");
                writer.WriteStartArray();
                foreach (var rawValue in tableConversion.RawValues)
                {
                    writer.WriteValue(rawValue);
                }
                writer.WriteEndArray();

                writer.WritePropertyName("calibrated");
                writer.WriteStartArray();
                foreach (var calValue in tableConversion.CalibratedValues)
                {
                    writer.WriteValue(calValue);
                }
                writer.WriteEndArray();

                writer.WritePropertyName("interpolated");
                writer.WriteValue(tableConversion.Interpolated);

                writer.WriteEndObject();
            }
            else if (conversion is TextConversion textConversion)
            {
                writer.WritePropertyName("text");

                writer.WriteStartObject();

                // Entries are sorted by key so keys and values come out as parallel arrays in a
                // stable order; index i of values belongs to index i of keys.
                var lookupValues = textConversion.Table.OrderBy(kv => kv.Key).ToList();

                writer.WritePropertyName("keys");
                writer.WriteStartArray();
                foreach (var kv in lookupValues)
                {
                    writer.WriteValue(kv.Key);
                }
                writer.WriteEndArray();

                writer.WritePropertyName("values");
                writer.WriteStartArray();
                foreach (var kv in lookupValues)
                {
                    writer.WriteValue(kv.Value);
                }
                writer.WriteEndArray();

                // default is always written; an absent default also reads back as an empty string.
                writer.WritePropertyName("default");
                writer.WriteValue(textConversion.DefaultValue);

                writer.WriteEndObject();
            }
            else if (conversion is FormulaConversion formulaConversion)
            {
                writer.WritePropertyName("formula");

                writer.WriteStartObject();

                writer.WritePropertyName("code");
                writer.WriteValue(formulaConversion.Formula);

                writer.WriteEndObject();
            }

            /* Don't write the application name, since it is already implied.
             */

            writer.WriteEndObject();
        }

        private static void WriteErrorDefinitions(JsonWriter writer, IEnumerable<ErrorDefinition> errorDefinitions)
        {
            writer.WriteStartArray();

            foreach (var errorDefinition in errorDefinitions)
            {
                WriteErrorDefinition(writer, errorDefinition);
            }

            writer.WriteEndArray();
        }

        /// <summary>
        /// Writes every field of an error definition. The reader requires name, group, current and
        /// logged to be non-empty, while desc and bit may be absent.
        /// </summary>
        private static void WriteErrorDefinition(JsonWriter writer, ErrorDefinition errorDefinition)
        {
            writer.WriteStartObject();

            writer.WritePropertyName("name");
            writer.WriteValue(errorDefinition.Name);

            writer.WritePropertyName("desc");
            writer.WriteValue(errorDefinition.Description);

            writer.WritePropertyName("group");
            writer.WriteValue(errorDefinition.Group);

            /* Don't write the application name, since it is already implied.
             */

            writer.WritePropertyName("current");
            writer.WriteValue(errorDefinition.CurrentErrorIdentifier);

            writer.WritePropertyName("logged");
            writer.WriteValue(errorDefinition.LoggedErrorIdentifier);

            writer.WritePropertyName("bit");
            writer.WriteValue(errorDefinition.Bit);

            writer.WriteEndObject();
        }

        /// <summary>
        /// Reads the errors array and stamps each definition with applicationName. A JSON null
        /// gives an empty list. Identifiers are only checked for being non-empty here; ReadJson
        /// verifies current and logged against the configuration's parameters once every
        /// application is built.
        /// </summary>
        private static IReadOnlyCollection<ErrorDefinition> ReadErrorDefinitions(JsonReader reader, string applicationName)
        {
            reader.Read();

            if (reader.TokenType == JsonToken.Null)
            {
                return ImmutableList<ErrorDefinition>.Empty;
            }

            if (reader.TokenType != JsonToken.StartArray)
            {
                throw reader.UnexpectedTokenException(JsonToken.StartArray);
            }

            var result = new List<ErrorDefinition>();

            try
            {
                while (reader.Read() && reader.TokenType == JsonToken.StartObject)
                {
                    string name = null;
                    string description = null;
                    string group = null;
                    string currentErrorIdentifier = null;
                    string loggedErrorIdentifier = null;
                    int? bit = null;

                    while (reader.ReadPropertyName(out var pn))
                    {
                        switch (pn)
                        {
                            case "name":
                                name = reader.ReadStringValue();
                                break;

                            case "desc":
                                description = reader.ReadStringValue();
                                break;

                            case "group":
                                group = reader.ReadStringValue();
                                break;

                            case "current":
                                currentErrorIdentifier = reader.ReadStringValue();
                                break;

                            case "logged":
                                loggedErrorIdentifier = reader.ReadStringValue();
                                break;

                            case "bit":
                                bit = reader.ReadIntValue();
                                break;

                            default:
                                reader.Skip();
                                break;
                        }
                    }

                    if (reader.TokenType != JsonToken.EndObject)
                    {
                        throw reader.UnexpectedTokenException(JsonToken.EndObject);
                    }

                    if (string.IsNullOrEmpty(name))
                    {
                        throw new JsonException("name property is undefined / empty");
                    }

                    if (string.IsNullOrEmpty(group))
                    {
                        throw new JsonException("group property is undefined / empty");
                    }

                    if (string.IsNullOrEmpty(currentErrorIdentifier))
                    {
                        throw new JsonException("current property is undefined / empty");
                    }

                    if (string.IsNullOrEmpty(loggedErrorIdentifier))
                    {
                        throw new JsonException("logged property is undefined / empty");
                    }

                    if (description == null)
                    {
                        description = "";
                    }

                    if (!bit.HasValue)
                    {
                        bit = 0;
                    }

                    // bit is read as an int and narrowed to byte here; an absent bit is 0.
                    result.Add(ErrorDefinition.Create(name, description, group, applicationName, currentErrorIdentifier, loggedErrorIdentifier, (byte)bit.Value));
                }
            }
            catch (JsonException e)
            {
                throw new JsonException($"Failed to parse error definition at {reader.Path}", e);
            }

            if (reader.TokenType != JsonToken.EndArray)
            {
                throw reader.UnexpectedTokenException(JsonToken.EndArray);
            }

            return result.AsReadOnly();
        }

        private static void WriteEventDefinitions(JsonWriter writer, IEnumerable<EventDefinition> eventDefinitions)
        {
            writer.WriteStartArray();

            foreach (var eventDefinition in eventDefinitions)
            {
                WriteEventDefinition(writer, eventDefinition);
            }

            writer.WriteEndArray();
        }

        /// <summary>
        /// Writes id, code, desc, pri and the full convs array. code is always written, and each
        /// conversion name is written as it is, empty ones included, which ReadJson skips when
        /// validating.
        /// </summary>
        private static void WriteEventDefinition(JsonWriter writer, EventDefinition eventDefinition)
        {
            writer.WriteStartObject();

            writer.WritePropertyName("id");
            writer.WriteValue(eventDefinition.Id);

            writer.WritePropertyName("code");
            writer.WriteValue(eventDefinition.IdCode);

            writer.WritePropertyName("desc");
            writer.WriteValue(eventDefinition.Description);

            /* Don't write the application name, since it is already implied.
             */

            writer.WritePropertyName("pri");
            writer.WriteValue(JsonEnums.WriteEventPriority(eventDefinition.Priority));

            writer.WritePropertyName("convs");
            writer.WriteStartArray();

            foreach (var conversionName in eventDefinition.ConversionNames)
            {
                writer.WriteValue(conversionName);
            }

            writer.WriteEndArray();

            writer.WriteEndObject();
        }

        /// <summary>
        /// Reads the events array and stamps each definition with applicationName. code stays null
        /// when absent, and conversion names are checked in ReadJson rather than here.
        /// </summary>
        private static IReadOnlyCollection<EventDefinition> ReadEventDefinitions(JsonReader reader, string applicationName)
        {
            reader.Read();

            if (reader.TokenType == JsonToken.Null)
            {
                return ImmutableList<EventDefinition>.Empty;
            }

            if (reader.TokenType != JsonToken.StartArray)
            {
                throw reader.UnexpectedTokenException(JsonToken.StartArray);
            }

            var result = new List<EventDefinition>();

            try
            {
                while (reader.Read() && reader.TokenType == JsonToken.StartObject)
                {
                    int? id = null;
                    string idCode = null;
                    string description = null;
                    EventPriority? priority = null;
                    List<string> conversionNames = null;

                    while (reader.ReadPropertyName(out var pn))
                    {
                        switch (pn)
                        {
                            case "id":
                                id = reader.ReadIntValue();
                                break;

                            case "code":
                                idCode = reader.ReadStringValue();
                                break;

                            case "desc":
                                description = reader.ReadStringValue();
                                break;

                            case "pri":
                                priority = JsonEnums.ReadEventPriority(reader.ReadStringValue());
                                break;

                            case "convs":
                                conversionNames = reader.ReadStringArray();
                                break;

                            default:
                                reader.Skip();
                                break;
                        }
                    }

                    if (reader.TokenType != JsonToken.EndObject)
                    {
                        throw reader.UnexpectedTokenException(JsonToken.EndObject);
                    }

                    // Only the id is required; description, priority and conversion list fall back
                    // to an empty string, Medium and an empty list.
                    if (!id.HasValue)
                    {
                        throw new JsonException("id property is undefined");
                    }

                    if (description == null)
                    {
                        description = "";
                    }

                    if (!priority.HasValue)
                    {
                        priority = EventPriority.Medium;
                    }

                    if (conversionNames == null)
                    {
                        conversionNames = new List<string>(0);
                    }

                    // The conversion names keep their JSON order, empty entries included.
                    result.Add(EventDefinition.Create(id.Value, description, applicationName, priority.Value, conversionNames, idCode));
                }
            }
            catch (JsonException e)
            {
                throw new JsonException($"Failed to parse event definition at {reader.Path}", e);
            }

            if (reader.TokenType != JsonToken.EndArray)
            {
                throw reader.UnexpectedTokenException(JsonToken.EndArray);
            }

            return result.AsReadOnly();
        }

        /// <summary>
        /// Builds a conversion once its name, unit and format are known; the kind-specific readers
        /// return one of these because the kind block may come before name, unit or format in the
        /// same object.
        /// </summary>
        private delegate Conversion ConversionFactory(string name, string unit, string format);

        /// <summary>
        /// Reads the conversions array, collecting name, unit and format alongside a factory from
        /// the kind block, and calls that factory once the object is complete. A JSON null gives an
        /// empty list.
        /// </summary>
        private static IReadOnlyCollection<Conversion> ReadConversions(JsonReader reader, string applicationName)
        {
            reader.Read();

            if (reader.TokenType == JsonToken.Null)
            {
                return ImmutableList<Conversion>.Empty;
            }

            if (reader.TokenType != JsonToken.StartArray)
            {
                throw reader.UnexpectedTokenException(JsonToken.StartArray);
            }

            // Give more capacity than the default initial ArrayList size of four
            var result = new List<Conversion>(1000);

            try
            {
                while (reader.Read() && reader.TokenType == JsonToken.StartObject)
                {
                    string name = null;
                    string unit = null;
                    string format = null;
                    // conversionDef holds the factory from the last kind block seen; an object
                    // with both rational and table keeps the later one.
                    ConversionFactory conversionDef = null;

                    while (reader.ReadPropertyName(out var pn))
                    {
                        switch (pn)
                        {
                            case "name":
                                name = reader.ReadStringValue();
                                break;

                            case "format":
                                format = reader.ReadStringValue();
                                break;

                            case "unit":
                                unit = reader.ReadStringValue();
                                break;

                            case "rational":
                                conversionDef = ReadRationalConversionDef(reader, applicationName);
                                break;

                            case "table":
                                conversionDef = ReadTableConversionDef(reader, applicationName);
                                break;

                            case "text":
                                conversionDef = ReadTextConversionDef(reader, applicationName);
                                break;

                            case "formula":
                                conversionDef = ReadFormulaConversionDef(reader, applicationName);
                                break;

                            default:
                                reader.Skip();
                                break;
                        }
                    }

                    if (reader.TokenType != JsonToken.EndObject)
                    {
                        throw reader.UnexpectedTokenException(JsonToken.EndObject);
                    }

                    // name must be non-empty; unit defaults to an empty string and format to
                    // ConversionBuilder.DefaultFormat.
                    if (string.IsNullOrEmpty(name))
                    {
                        throw new JsonException("name property is undefined / empty");
                    }

                    if (unit == null)
                    {
                        unit = "";
                    }

                    if (format == null)
                    {
                        format = ConversionBuilder.DefaultFormat;
                    }

                    // Without a kind block the conversion becomes the identity rational, matching
                    // WriteConversion leaving identity coefficients out.
                    if (conversionDef == null)
                    {
                        conversionDef = OneToOneConversionDef(applicationName);
                    }

                    // The factory runs only after the whole object is read, so name, unit and
                    // format are final whatever their position in the object.
                    result.Add(conversionDef(name, unit, format));
                }
            }
            catch (JsonException e)
            {
                throw new JsonException($"Failed to parse conversion at {reader.Path}", e);
            }

            if (reader.TokenType != JsonToken.EndArray)
            {
                throw reader.UnexpectedTokenException(JsonToken.EndArray);
            }

            return result.AsReadOnly();
        }

        /// <summary>
        /// Yields the identity rational conversion with coefficients 0, 1, 0, 0, 0, 1, the set
        /// WriteConversion does not write out.
        /// </summary>
        private static ConversionFactory OneToOneConversionDef(string applicationName)
        {
            return (name, unit, format) =>
            {
                return RationalConversion.Create(name, applicationName, unit, format, 0.0, 1.0, 0.0, 0.0, 0.0, 1.0);
            };
        }

        /// <summary>
        /// Reads a rational block whose coeffs array must hold exactly six numbers, passed in order
        /// as the six coefficients; a five- or seven-element array is rejected. Other properties in
        /// the block are skipped.
        /// </summary>
        private static ConversionFactory ReadRationalConversionDef(JsonReader reader, string applicationName)
        {
            if (!reader.Read() || reader.TokenType != JsonToken.StartObject)
            {
                throw reader.UnexpectedTokenException(JsonToken.StartObject);
            }

            IList<double> coeffs = null;

            while (reader.ReadPropertyName(out var pn))
            {
                if (pn == "coeffs")
                {
                    coeffs = reader.ReadDoubleArray();
                }
                else
                {
                    reader.Skip();
                }
            }

            if (reader.TokenType != JsonToken.EndObject)
            {
                throw reader.UnexpectedTokenException(JsonToken.EndObject);
            }

            if (coeffs == null)
            {
                throw new JsonException("coeffs property is undefined");
            }

            if (coeffs.Count != 6)
            {
                throw new JsonException("coeffs property must have exactly six elements");
            }

            return (name, unit, format) =>
            {
                return RationalConversion.Create(name, applicationName, unit, format, coeffs[0], coeffs[1], coeffs[2], coeffs[3], coeffs[4], coeffs[5]);
            };
        }

        /// <summary>
        /// Reads a table block: raw and calibrated are required and must have the same length, and
        /// interpolated defaults to false. Each factory call copies both lists into new arrays.
        /// </summary>
        private static ConversionFactory ReadTableConversionDef(JsonReader reader, string applicationName)
        {
            if (!reader.Read() || reader.TokenType != JsonToken.StartObject)
            {
                throw reader.UnexpectedTokenException(JsonToken.StartObject);
            }

            List<double> rawValues = null;
            List<double> calibratedValues = null;
            bool? interpolated = null;

            while (reader.ReadPropertyName(out var pn))
            {
                switch (pn)
                {
                    case "raw":
                        rawValues = reader.ReadDoubleArray();
                        break;

                    case "calibrated":
                        calibratedValues = reader.ReadDoubleArray();
                        break;

                    case "interpolated":
                        // ReadAsBoolean is the Json.NET reader method; it yields null for a JSON
                        // null, which the default below turns into false.
                        interpolated = reader.ReadAsBoolean();
                        break;

                    default:
                        reader.Skip();
                        break;
                }
            }

            if (reader.TokenType != JsonToken.EndObject)
            {
                throw reader.UnexpectedTokenException(JsonToken.EndObject);
            }

            if (rawValues == null)
            {
                throw new JsonException("raw property is undefined");
            }

            if (calibratedValues == null)
            {
                throw new JsonException("calibrated property is undefined");
            }

            if (rawValues.Count != calibratedValues.Count)
            {
                throw new JsonException("raw / calibrated properties are not the same length");
            }

            if (!interpolated.HasValue)
            {
                interpolated = false;
            }

            return (name, unit, format) =>
            {
                return TableConversion.Create(name, applicationName, unit, format, rawValues.ToArray(), calibratedValues.ToArray(), interpolated.Value);
            };
        }

        /// <summary>
        /// Reads a text block into a key-to-text dictionary that is built once here and handed to
        /// every factory call. keys and values are parallel arrays of equal length, and an absent
        /// default becomes an empty string.
        /// </summary>
        private static ConversionFactory ReadTextConversionDef(JsonReader reader, string applicationName)
        {
            if (!reader.Read() || reader.TokenType != JsonToken.StartObject)
            {
                throw reader.UnexpectedTokenException(JsonToken.StartObject);
            }

            List<double> keys = null;
            List<string> values = null;
            string defaultValue = null;

            while (reader.ReadPropertyName(out var pn))
            {
                switch (pn)
                {
                    case "keys":
                        keys = reader.ReadDoubleArray();
                        break;

                    case "values":
                        values = reader.ReadStringArray();
                        break;

                    case "default":
                        defaultValue = reader.ReadStringValue();
                        break;

                    default:
                        reader.Skip();
                        break;
                }
            }

            if (reader.TokenType != JsonToken.EndObject)
            {
                throw reader.UnexpectedTokenException(JsonToken.EndObject);
            }

            if (keys == null)
            {
                throw new JsonException("keys property is undefined");
            }

            if (values == null)
            {
                throw new JsonException("values property is undefined");
            }

            if (keys.Count != values.Count)
            {
                throw new JsonException("keys / values properties are not the same length");
            }

            if (defaultValue == null)
            {
                defaultValue = "";
            }

            var table = new Dictionary<double, string>(keys.Count);

            for (int i = 0 ; i < keys.Count ; ++i)
            {
                // Indexer assignment means a repeated key keeps the value at its last index.
                // Example: keys [1, 1] with values [a, b] store 1 mapped to b, so writing the
                // conversion again emits a single key.
                table[keys[i]] = values[i];
            }

            return (name, unit, format) =>
            {
                return TextConversion.Create(name, applicationName, unit, format, table, defaultValue);
            };
        }

        /// <summary>
        /// Reads a formula block whose code string is required; other properties in the block are
        /// skipped.
        /// </summary>
        private static ConversionFactory ReadFormulaConversionDef(JsonReader reader, string applicationName)
        {
            if (!reader.Read() || reader.TokenType != JsonToken.StartObject)
            {
                throw reader.UnexpectedTokenException(JsonToken.StartObject);
            }

            string code = null;

            while (reader.ReadPropertyName(out var pn))
            {
                if (pn == "code")
                {
                    code = reader.ReadStringValue();
                }
                else
                {
                    reader.Skip();
                }
            }

            if (reader.TokenType != JsonToken.EndObject)
            {
                throw reader.UnexpectedTokenException(JsonToken.EndObject);
            }

            if (code == null)
            {
                throw new JsonException("code property is undefined");
            }

            return (name, unit, format) =>
            {
                return FormulaConversion.Create(name, applicationName, unit, format, code);
            };
        }

        /// <summary>
        /// Given a parameter lookup, creates a ParameterGroup with its whole subtree; this lets
        /// group structure be read before the parameters it references.
        /// </summary>
        private delegate ParameterGroup DeferredParameterGroup(ParameterLookup parameterLookup);

        /// <summary>
        /// Resolves a parameter identifier to its parameter; the version from MakeParameterLookup
        /// throws JsonException for an unknown identifier.
        /// </summary>
        private delegate Parameter ParameterLookup(string parameterIdentifier);
    }
}
