/*
 * Turns a tree of mutable application builders into one immutable Configuration, checking names,
 * references and uniqueness along the way. BuildConfiguration creates one BuilderContext and
 * passes it to every static Convert method, and each of them records what it has built in that
 * context so later steps can check references against it. The order matters: conversions are
 * converted for all applications first, then channels, parameter groups, root parameters, error
 * definitions and event definitions, because parameters look up conversions and channels, and
 * error definitions look up parameters. The first broken rule stops the build with a
 * ConfigurationValidationException that names the failing item.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Linq;

namespace SELNEVO.Configuration.Builder
{
    // This class allows you to build up a telemetry dictionary tree without having to construct the family of immutable POCOs.
    // However, the translation is very close to the POCO tree, so there's not a lot of difference in the result.
    public class ConfigurationBuilder
    {
        /// <summary>
        /// Builders for the applications; their order is the order of applications in the built
        /// Configuration, and BuildConfiguration relies on every per-application result list
        /// sharing these indexes.
        /// </summary>
        private IList<ApplicationBuilder> applications = new List<ApplicationBuilder>();
        public IList<ApplicationBuilder> Applications
        {
            get
            {
                return applications;
            }
            set
            {
                // Null is rejected so BuildConfiguration can enumerate the list without a check;
                // the list is stored by reference, so a caller that edits it afterwards changes
                // what the next build sees.
                applications = value ?? throw new ArgumentNullException("Applications");
            }
        }

        /// <summary>
        /// Each call starts from a fresh context, so one build shares no uniqueness state with an
        /// earlier one; it returns only if every check passes and otherwise throws at the first
        /// failure.
        /// </summary>
        public Configuration BuildConfiguration()
        {
            BuilderContext context = new BuilderContext();

            // Validate application names first.
            foreach (ApplicationBuilder a in applications)
            {
                // HashSet.Add returns false for a name already added, which is how a duplicate is
                // caught; the default string comparison is ordinal and case-sensitive, so 'Engine'
                // and 'engine' are both accepted.
                if (!context.ApplicationNames.Add(a.Name))
                {
                    throw new ConfigurationValidationException("Application appears more than once", typeof(Application), "Name=" + a.Name);
                }
                // An application may omit RdaInfo or mark it NotSupported without an Identity; any
                // other RdaSupport value requires an Identity.
                if (a.RdaInfo != null && a.RdaInfo.RdaSupport != RdaSupport.NotSupported && a.Identity == null)
                {
                    throw new ConfigurationValidationException("Application specifies RdaInfo with RDA support without Identity", typeof(Application), "Name=" + a.Name);
                }
            }

            // Next, convert the conversions.
            List<ReadOnlyCollection<Conversion>> rawConversions =
                applications
                .Select(a =>
                {
                    // For names that IsLoggingConfigurationApplication accepts, identifiers need
                    // not end with ':' plus the application name; for every other application the
                    // Convert methods enforce that suffix.
                    bool expectQualifier = !LoggingConfigurationApplications.IsLoggingConfigurationApplication(a.Name);
                    // ToList forces this Select now, so conversions the application defines
                    // itself, including "1to1:appName", are registered before the
                    // default-conversion check below.
                    IEnumerable<Conversion> enumerable =
                        a
                        .Conversions
                        .Select(c => ConvertConversion(c, a.Name, expectQualifier, context))
                        .ToList();
                    // If not defined, and there is a default conversion, define it here.
                    string defaultConversionName = "1to1:" + a.Name;
                    // The default conversion is added only if some root parameter, some parameter
                    // in a group at any depth, or some event definition of this application uses
                    // the plain name '1to1', and no conversion named '1to1:<application>' is
                    // registered yet. For application 'Engine' with a parameter whose
                    // ConversionName is '1to1', this adds a rational conversion named
                    // '1to1:Engine'.
                    if (!context.UniqueConversions.ContainsKey(defaultConversionName) &&
                        HasDefaultConversion(a))
                    {
                        // The added conversion goes through ConvertConversion like any other, so
                        // it is registered in the context and passes the suffix check, since its
                        // name ends with ':' plus the application name.
                        enumerable = enumerable.Concat(new Conversion[] { ConvertConversion(RationalConversionBuilder.OneToOne(defaultConversionName), a.Name, expectQualifier, context) });
                    }
                    return enumerable.ToList().AsReadOnly();
                })
                .ToList();

            // Convert the channels
            List<ReadOnlyCollection<Channel>> rawChannels =
                applications
                .Select(a =>
                    a
                    .Channels
                    .Select(c => ConvertChannel(c, context))
                    .ToList().AsReadOnly())
                .ToList();

            // Convert the groups.
            List<ReadOnlyCollection<ParameterGroup>> rawParameterGroups =
                applications
                .Select(a => new { Application = a, ExpectQualifier = !LoggingConfigurationApplications.IsLoggingConfigurationApplication(a.Name) })
                .Select(ae =>
                    ae
                    .Application
                    .ChildParameterGroups
                    .Select(pg => ConvertParameterGroup(pg, ae.Application.Name, ae.ExpectQualifier, context))
                    .ToList()
                    .AsReadOnly())
                .ToList();

            // Convert the root-group parameters.
            List<ReadOnlyCollection<Parameter>> rawParameters =
                applications
                .Select(a => new { Application = a, ExpectQualifier = !LoggingConfigurationApplications.IsLoggingConfigurationApplication(a.Name) })
                .Select(ae =>
                    ae
                    .Application
                    .ChildParameters
                    .Select(p => ConvertParameter(p, ae.Application.Name, ae.ExpectQualifier, context))
                    .ToList()
                    .AsReadOnly())
                .ToList();

            // Convert error definitions
            List<ReadOnlyCollection<ErrorDefinition>> rawErrorDefinitions =
                applications
                .Select(a => new { Application = a, ExpectQualifier = !LoggingConfigurationApplications.IsLoggingConfigurationApplication(a.Name) })
                .Select(ae =>
                    ae
                    .Application
                    .ErrorDefinitions
                    .Select(e => ConvertErrorDefinition(e , ae.Application.Name, ae.ExpectQualifier, context))
                    .ToList()
                    .AsReadOnly())
                .ToList();

            // Convert event definitions
            List<ReadOnlyCollection<EventDefinition>> rawEventDefinitions =
                applications
                .Select(a =>
                    a
                    .EventDefinitions
                    .Select(e => ConvertEventDefinition(e, a.Name, context))
                    .ToList().AsReadOnly())
                .ToList();

            // Assemble them all together into applications.
            List<Application> rawApplications = new List<Application>(applications.Count);
            // Index i picks the matching entry from each raw list, which works because every list
            // was built by a Select over applications in the same order.
            for (var i = 0; i < applications.Count; i++)
            {
                ApplicationBuilder builder = applications[i];
                rawApplications.Add(Application.Create(
                    builder.Name,
                    builder.Description,
                    builder.Identity,
                    builder.RdaInfo,
                    rawParameterGroups[i],
                    rawParameters[i],
                    rawChannels[i],
                    rawConversions[i],
                    rawErrorDefinitions[i],
                    rawEventDefinitions[i]));
            }

            // Configuration.Create receives the applications in builder order; the parameter check
            // below runs on this built result rather than on the builders.
            Configuration raw = Configuration.Create(rawApplications);

            // The last thing to do is to verify that all parameters are either in the application group or a parameter group.
            HashSet<string> applicationParameterIds = new HashSet<string>(
                raw
                .GetApplications()
                .SelectMany(a => a.GetChildParameters())
                .Select(p => p.Identifier)
                .Distinct()
            );
            // Root parameters are converted after all groups, and ConvertParameter returns the
            // earlier Parameter when the same builder shows up again in the same application, so a
            // builder placed both in a group and at the root gets through conversion; this loop
            // catches that case by matching identifiers.
            foreach(Parameter p in raw
                .GetApplications()
                .SelectMany(a => a.GetChildParameterGroups())
                .TraverseParameters()
            )
            {
                if (applicationParameterIds.Contains(p.Identifier))
                {
                    throw new ConfigurationValidationException("Parameter is both directly under the application group and in a parameter group: this is not allowed",
                        typeof(Parameter),
                        "Identifier=" + p.Identifier);
                }
            }

            return raw;
        }

        #region Conversion Methods

        /// <summary>
        /// Checks and registers the group identifier before its children, then converts child
        /// groups and child parameters recursively with the same application name and suffix rule.
        /// </summary>
        private static ParameterGroup ConvertParameterGroup(ParameterGroupBuilder parameterGroup, string applicationName, bool expectQualifier, BuilderContext context)
        {
            string identifier = parameterGroup.Identifier;
            // With expectQualifier set, group 'Temps:Engine' in application 'Engine' passes, while
            // 'Temps' or 'Temps:Gearbox' throws.
            if (expectQualifier && !identifier.EndsWith(":" + applicationName))
            {
                throw new ConfigurationValidationException("Parameter Group identifier is not consistent with application name; should end with ':" + applicationName + "'", 
                    typeof(ParameterGroup),
                    "Identifier=" + identifier);
            }
            // Group identifiers are unique across all applications, so one ParameterGroupBuilder
            // reached twice fails here rather than being shared the way parameters are.
            if (!context.ParameterGroupIdentifiers.Add(identifier))
            {
                throw new ConfigurationValidationException("Parameter Group appears more than once",
                    typeof(ParameterGroup),
                    "Identifier=" + identifier);
            }

            return ParameterGroup.Create(
                identifier,
                parameterGroup.Description,
                parameterGroup
                    .ChildParameterGroups
                    .Select(pg => ConvertParameterGroup(pg, applicationName, expectQualifier, context))
                    .ToImmutableList(),
                parameterGroup
                    .ChildParameters
                    .Select(p => ConvertParameter(p, applicationName, expectQualifier, context))
                    .ToImmutableList()
            );
        }
   
        /// <summary>
        /// Converts one parameter, reusing the Parameter already built when the same builder is met
        /// again in the same application. A new parameter must name a registered conversion and
        /// only registered channel ids; conversions and channels of every application are converted
        /// before any parameter, so these lookups see all applications, not just this one.
        /// </summary>
        private static Parameter ConvertParameter(ParameterBuilder parameter, string applicationName, bool expectQualifier, BuilderContext context)
        {
            string identifier = parameter.Identifier;
            if (expectQualifier && !identifier.EndsWith(":" + applicationName))
            {
                throw new ConfigurationValidationException("Parameter identifier is not consistent with application name; should end with ':" + applicationName + "'", 
                    typeof(Parameter),
                    "Identifier=" + identifier);
            }
            UniqueParameter existingParameter;
            if (context.UniqueParameters.TryGetValue(identifier, out existingParameter))
            {
                // Only the builder stored with this identifier, as judged by !=, may appear again;
                // any other builder carrying the same identifier throws.
                if (existingParameter.Builder != parameter)
                {
                    throw new ConfigurationValidationException("Parameter is defined by multiple ParameterBuilder instances",
                        typeof(Parameter),
                        "Identifier=" + identifier);
                }
                else if (existingParameter.Parameter.ApplicationName != applicationName)
                {
                    throw new ConfigurationValidationException("Parameter is located under multiple application groups",
                        typeof(Parameter),
                        "Identifier=" + identifier);
                }
                return existingParameter.Parameter;
            }

            // If the conversion name is the default conversion, transform it to the real name.
            string conversionName = TransformDefaultConversionName(parameter.ConversionName, applicationName);

            // Have we seen it?
            if (!context.UniqueConversions.ContainsKey(conversionName))
            {
                throw new ConfigurationValidationException("Parameter references undefined conversion '" + conversionName + "'",
                    typeof(Parameter),
                    "Identifier=" + parameter.Identifier);
            }
            // Verify that all referenced channels are defined.
            foreach (var channelId in parameter.ChannelIds)
            {
                if (!context.UniqueChannels.ContainsKey(channelId))
                {
                    throw new ConfigurationValidationException(
                        string.Format("Parameter references undefined channel '{0}'", channelId),
                        typeof(Parameter),
                        "Identifier=" + parameter.Identifier);

                }
            }
            // ChannelIds is copied into a new read-only list, so later edits to the builder's list
            // do not reach the built Parameter; a null Function stays null.
            Parameter converted = Parameter.Create(
                parameter.Type,
                identifier,
                parameter.Name,
                parameter.Description,
                applicationName,
                parameter.MinimumValue,
                parameter.MaximumValue,
                parameter.WarningMinimumValue,
                parameter.WarningMaximumValue,
                parameter.FormatOverride,
                parameter.UnitOverride,
                parameter.ByteOrder,
                parameter.OffsetValue,
                parameter.DataBitMask,
                parameter.ErrorBitMask,
                parameter.BitShift,
                conversionName,
                new List<UInt32>(parameter.ChannelIds).AsReadOnly(),
                ConvertParameterFunction(parameter.Function)
            );
            // Registering after creation lets a later call return this same object and lets error
            // definitions find the identifier; Add would throw on a repeated key, but the branch
            // above returns before reaching here.
            context.UniqueParameters.Add(identifier, new UniqueParameter(parameter, converted));
            return converted;
        }

        private static ParameterFunction ConvertParameterFunction(ParameterFunctionBuilder function)
        {
            // A parameter without a function keeps null rather than getting an empty
            // ParameterFunction.
            if (function == null)
            {
                return null;
            }

            return ParameterFunction.Create(
                function.LanguageType, 
                function.FunctionCode
            );
        }

        /// <summary>
        /// Channels are keyed by numeric id across all applications; the same ChannelBuilder listed
        /// by two applications yields one shared Channel, while a different builder with an id
        /// already seen throws.
        /// </summary>
        private static Channel ConvertChannel(ChannelBuilder channel, BuilderContext context)
        {
            uint id = channel.Id;
            UniqueChannel existingChannel;
            if (context.UniqueChannels.TryGetValue(id, out existingChannel))
            {
                if (existingChannel.Builder != channel)
                {
                    throw new ConfigurationValidationException("Channel is defined by multiple ChannelBuilder instances",
                        typeof(Channel),
                        string.Format("Id={0}", id));
                }
                return existingChannel.Channel;
            }

            Channel converted = Channel.Create(
                id,
                channel.Name,
                channel.Interval,
                channel.DataType,
                channel.DataSource,
                channel.InMemory,
                channel.ReadOnly
            );
            context.UniqueChannels.Add(id, new UniqueChannel(channel, converted));
            return converted;
        }

        private static Conversion ConvertConversion(ConversionBuilder conversion, string applicationName, bool expectQualifier, BuilderContext context)
        {
            string conversionName = conversion.Name;
            // Conversion names follow the same suffix rule as parameters, so in application
            // 'Engine' the name 'Pressure:Engine' passes and 'Pressure' throws.
            if (expectQualifier && !conversionName.EndsWith(":" + applicationName))
            {
                throw new ConfigurationValidationException("Conversion name is not consistent with application name; should end with ':" + applicationName + "'",
                    typeof(Conversion),
                    "Name=" + conversionName);
            }
            // Conversion names are unique across all applications, which is why BuildConfiguration
            // adds the default conversion only when its name is not yet present.
            if (context.UniqueConversions.ContainsKey(conversionName))
            {
                throw new ConfigurationValidationException("Conversion appears more than once",
                    typeof(Conversion),
                    "Name=" + conversionName);
            }
            Conversion myConversion = null;
            RationalConversionBuilder rationalConversion;
            // The builder's runtime type picks the kind of Conversion created; the four checks are
            // separate ifs, so a type matching none of them leaves myConversion null.
            if ((rationalConversion = conversion as RationalConversionBuilder) != null)
            {
                myConversion = RationalConversion.Create(conversionName, applicationName, rationalConversion.Unit, rationalConversion.Format, rationalConversion.C1, rationalConversion.C2, rationalConversion.C3, rationalConversion.C4, rationalConversion.C5, rationalConversion.C6);
            }
            TableConversionBuilder tableConversion;
            if ((tableConversion = conversion as TableConversionBuilder) != null)
            {
                Double[] rawValues = tableConversion.RawValues;
                Double[] calibratedValues = tableConversion.CalibratedValues;
                myConversion = TableConversion.Create(conversionName, applicationName, tableConversion.Unit, tableConversion.Format, rawValues, calibratedValues, tableConversion.Interpolated);
            }
            TextConversionBuilder textConversion;
            if ((textConversion = conversion as TextConversionBuilder) != null)
            {
                myConversion = TextConversion.Create(conversionName, applicationName, textConversion.Unit, textConversion.Format, textConversion.Table, textConversion.DefaultValue);
            }
            FormulaConversionBuilder formulaConversion;
            if ((formulaConversion = conversion as FormulaConversionBuilder) != null)
            {
                myConversion = FormulaConversion.Create(conversionName, applicationName, formulaConversion.Unit, formulaConversion.Format, formulaConversion.Formula);
            }
            if (myConversion == null)
            {
                // A ConversionBuilder subclass with no matching branch ends the build with
                // ArgumentOutOfRangeException rather than a ConfigurationValidationException.
                throw new ArgumentOutOfRangeException("No equivalent conversion for " + conversion.GetType().Name);
            }
            // The ContainsKey check above means this indexer write always adds a new entry.
            context.UniqueConversions[conversionName] = myConversion;
            return myConversion;
        }

        /// <summary>
        /// Error definitions are converted after the parameters of every application, so both
        /// identifiers may name a parameter from any application.
        /// </summary>
        private static ErrorDefinition ConvertErrorDefinition(ErrorDefinitionBuilder errorDefinition, string applicationName, bool expectQualifier, BuilderContext context)
        {
            // The application suffix belongs on the group, never on the name, and this check
            // applies even when expectQualifier is false. For application 'Engine', group
            // 'Faults:Engine' with name 'Overheat' passes, while name 'Overheat:Engine' throws.
            if (errorDefinition.Name.EndsWith(":" + applicationName))
            {
                throw new ConfigurationValidationException("Error Definition name should not end with ':" + applicationName + "'; should be on the group if present",
                    typeof(ErrorDefinition),
                    "Group=" + errorDefinition.Group + ", Name=" + errorDefinition.Name);
            }
            if (expectQualifier && !errorDefinition.Group.EndsWith(":" + applicationName))
            {
                throw new ConfigurationValidationException("Error Definition group is not consistent with application name; should end with ':" + applicationName + "'",
                    typeof(ErrorDefinition),
                    "Group=" + errorDefinition.Group + ", Name=" + errorDefinition.Name);
            }
            string identifier = errorDefinition.CurrentErrorIdentifier;
            // Both the current and the logged identifier must belong to parameters already
            // registered in the context.
            if (!context.UniqueParameters.ContainsKey(identifier))
            {
                throw new ConfigurationValidationException("Error Definition (current identifier) references undefined parameter '" + identifier + "'",
                    typeof(ErrorDefinition),
                    "Group=" + errorDefinition.Group + ", Name=" + errorDefinition.Name);
            }
            string loggedIdentifier = errorDefinition.LoggedErrorIdentifier;
            if (!context.UniqueParameters.ContainsKey(loggedIdentifier))
            {
                throw new ConfigurationValidationException("Error Definition (logged identifier) references undefined parameter '" + loggedIdentifier + "'",
                    typeof(ErrorDefinition),
                    "Group=" + errorDefinition.Group + ", Name=" + errorDefinition.Name);
            }

            return ErrorDefinition.Create(
                errorDefinition.Name,
                errorDefinition.Description,
                errorDefinition.Group,
                applicationName,
                errorDefinition.CurrentErrorIdentifier,
                errorDefinition.LoggedErrorIdentifier,
                errorDefinition.Bit
            );
        }

        /// <summary>
        /// Event ids must be unique across all applications; each conversion name goes through
        /// TransformDefaultConversionName and must then be registered, and the mapped names, not
        /// the ones on the builder, are stored on the EventDefinition. No suffix rule is applied
        /// here.
        /// </summary>
        private static EventDefinition ConvertEventDefinition(EventDefinitionBuilder eventDefinition, string applicationName, BuilderContext context)
        {
            int id = eventDefinition.Id;
            if (!context.EventDefinitionIds.Add(id))
            {
                throw new ConfigurationValidationException("Event Definition appears more than once",
                    typeof(EventDefinition),
                    string.Format("Id={0}", eventDefinition.Id));
            }

            // If the conversion name is the default conversion, transform it to the real name,
            // then make sure it exists.
            List<String> conversionNames =
                eventDefinition
                .ConversionNames
                .Select(c => TransformDefaultConversionName(c, applicationName))
                .ToList();
            // An empty ConversionNames list passes with no lookups.
            foreach (string conversionName in conversionNames)
            {
                if (!context.UniqueConversions.ContainsKey(conversionName))
                {
                    throw new ConfigurationValidationException("Event Definition references undefined conversion '" + conversionName + "'",
                        typeof(EventDefinition),
                        string.Format("Id={0}", eventDefinition.Id));
                }
            }

            return EventDefinition.Create(
                id,
                eventDefinition.Description,
                applicationName,
                eventDefinition.Priority,
                conversionNames,
                eventDefinition.IdCode
            );
        }

        /// <summary>
        /// Only the exact name '1to1' counts; a parameter already naming '1to1:Engine' refers to
        /// the conversion directly and does not count here.
        /// </summary>
        private static bool HasDefaultConversion(IEnumerable<ParameterBuilder> parameters)
        {
            return parameters.Any(p => p.ConversionName == RationalConversionBuilder.OneToOneConversionName);
        }
        /// <summary>
        /// Recurses through nested groups, so a '1to1' parameter at any depth makes the application
        /// need its default conversion.
        /// </summary>
        private static bool HasDefaultConversion(IEnumerable<ParameterGroupBuilder> parameterGroups)
        {
            return parameterGroups.Any(pg => HasDefaultConversion(pg.ChildParameters) || HasDefaultConversion(pg.ChildParameterGroups));
        }
        private static bool HasDefaultConversion(IEnumerable<EventDefinitionBuilder> eventDefinitions)
        {
            return eventDefinitions.Any(e => e.ConversionNames.Any(c => c == RationalConversionBuilder.OneToOneConversionName));
        }
        /// <summary>
        /// Root parameters, parameter groups and event definitions are checked; error definitions
        /// and channels are not.
        /// </summary>
        private static bool HasDefaultConversion(ApplicationBuilder application)
        {
            return HasDefaultConversion(application.ChildParameters) || HasDefaultConversion(application.ChildParameterGroups) || HasDefaultConversion(application.EventDefinitions);
        }
        /// <summary>
        /// Appends ':' and the application name only to the exact placeholder, so parameters and
        /// event definitions resolve to the same name that BuildConfiguration registers for the
        /// default conversion.
        /// </summary>
        private static string TransformDefaultConversionName(string conversionName, string applicationName)
        {
            return (conversionName == RationalConversionBuilder.OneToOneConversionName) ? (conversionName + ":" + applicationName) : conversionName;
        }
        #endregion

        #region Private Classes

        /// <summary>
        /// Registry for one BuildConfiguration call, shared by all Convert methods; it grows as
        /// conversion proceeds, so a lookup sees only what earlier steps have registered.
        /// </summary>
        private sealed class BuilderContext
        {
            public readonly ISet<string> ApplicationNames = new HashSet<string>();
            /// <summary>
            /// Keyed by parameter identifier; keeps the builder next to the built Parameter so a
            /// repeated builder can be recognized and reused.
            /// </summary>
            public readonly IDictionary<string, UniqueParameter> UniqueParameters = new Dictionary<string, UniqueParameter>();
            public readonly IDictionary<uint, UniqueChannel> UniqueChannels = new Dictionary<uint, UniqueChannel>();
            /// <summary>
            /// Filled for every application before any parameter or event definition is converted.
            /// </summary>
            public readonly IDictionary<string, Conversion> UniqueConversions = new Dictionary<string, Conversion>();
            public readonly ISet<string> ParameterGroupIdentifiers = new HashSet<string>();
            public readonly ISet<int> EventDefinitionIds = new HashSet<int>();
        }

        /// <summary>
        /// Pairs a ParameterBuilder with its converted Parameter so ConvertParameter can tell a
        /// reused builder from a different one with the same identifier.
        /// </summary>
        private sealed class UniqueParameter
        {
            public readonly ParameterBuilder Builder;
            public readonly Parameter Parameter;
            public UniqueParameter(ParameterBuilder builder, Parameter parameter)
            {
                this.Builder = builder;
                this.Parameter = parameter;
            }
        }

        /// <summary>
        /// Pairs a ChannelBuilder with its converted Channel so ConvertChannel can hand back the
        /// shared Channel or detect a clashing id.
        /// </summary>
        private sealed class UniqueChannel
        {
            public readonly ChannelBuilder Builder;
            public readonly Channel Channel;
            public UniqueChannel(ChannelBuilder builder, Channel channel)
            {
                this.Builder = builder;
                this.Channel = channel;
            }
        }

        #endregion
    }
}
