using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Immutable;
using System.Linq;

using SELNEVO.Configuration.Impl;

namespace SELNEVO.Configuration
{
    public abstract class Configuration
    {
        #region Factory methods

        /// <summary>
        /// Primary factory method for creating configurations.
        /// </summary>
        /// <param name="applications">The collection of applications to include in the configuration.</param>
        /// <returns>A configuration.</returns>
        public static Configuration Create(IEnumerable<Application> applications)
        {
            // Only the applications are supplied; all registered component collections are passed
            // as null.
            return new ConfigurationImpl(applications, null, null, null, null, null, null);
        }

        /// <summary>
        /// Factory method for creating configurations with all registered components.
        /// </summary>
        /// <param name="applications">The collection of applications to include in the configuration.</param>
        /// <param name="parameters">The collection of registered parameters.</param>
        /// <param name="parameterGroups">The collection of parameter groups.</param>
        /// <param name="channels">The collection of registered channels.</param>
        /// <param name="conversions">The collection of registered conversions.</param>
        /// <param name="errorDefinitions">The collection of registered error definitions.</param>
        /// <param name="eventDefinitions">The collection of registered event definitions.</param>
        /// <returns>A configuration.</returns>
        public static Configuration CreateWithAll(IEnumerable<Application> applications, IEnumerable<ParameterGroup> parameterGroups = null, IEnumerable<Parameter> parameters = null, IEnumerable<Channel> channels = null, IEnumerable<Conversion> conversions = null, IEnumerable<ErrorDefinition> errorDefinitions = null, IEnumerable<EventDefinition> eventDefinitions = null)
        {
            // Any collection left at its null default is passed through unchanged, exactly as in
            // Create.
            return new ConfigurationImpl(applications, parameterGroups, parameters, channels, conversions, errorDefinitions, eventDefinitions);
        }

        #endregion

        #region Resolve all

        /// <summary>
        /// Resolve all references in this configuration.
        /// </summary>
        public virtual void ResolveAll()
        {
        }

        #endregion

        #region Applications

        /// <summary>
        /// Return the collection of applications in this configuration.
        /// </summary>
        /// <returns>The collection of applications.</returns>
        public virtual IReadOnlyCollection<Application> GetApplications()
        {
            // The base class holds no applications, so every derived query on it returns empty
            // results; subclasses supply the data by overriding this method.
            return ImmutableList<Application>.Empty;
        }

        /// <summary>
        /// Finds the named application or returns null.
        /// </summary>
        /// <param name="name">The application name.</param>
        /// <returns>The application or null.</returns>
        /// <exception cref="ArgumentNullException">Thrown if the name is null.</exception>
        public virtual Application FindApplicationByName(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            // Names are compared with ordinal, case-sensitive string equality; if several
            // applications share a name, the first in application order wins.
            return GetApplications().FirstOrDefault(a => a.Name == name);
        }

        /// <summary>
        /// Return the application for the given application name, if it exists in
        /// this configuration.  Otherwise, throw an exception.
        /// </summary>
        /// <param name="name">The name of the application</param>
        /// <returns>The application</returns>
        /// <exception cref="ArgumentNullException">Thrown if the name is null.</exception>
        /// <exception cref="InvalidOperationException">Thrown if the application doesn't exist.</exception>
        public virtual Application GetApplicationByName(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            // First throws InvalidOperationException when no application has this name; use
            // FindApplicationByName for a null result instead.
            return GetApplications().First(a => a.Name == name);
        }

        /// <summary>
        /// Return the collection of application names.
        /// </summary>
        /// <returns>The collection of application names.</returns>
        public virtual IReadOnlyCollection<string> GetApplicationNames()
        {
            return GetApplications().Select(a => a.Name).ToList().AsReadOnly();
        }

        /// <summary>
        /// Finds an application by its application ID or returns null.
        /// </summary>
        /// <param name="applicationId">The application ID.</param>
        /// <returns>The application or null.</returns>
        public virtual Application FindApplicationById(ApplicationVersionId applicationId)
        {
            // ApplicationVersionId values are compared through their inner Value; applications
            // without an ID are skipped rather than treated as a match.
            return GetApplications().FirstOrDefault(a => a.ApplicationId.HasValue && a.ApplicationId.Value.Value == applicationId.Value);
        }

        /// <summary>
        /// Return the application for the application ID, if it exists in
        /// this configuration.  Otherwise, throw an exception.
        /// </summary>
        /// <param name="applicationId">The application ID.</param>
        /// <returns>The application.</returns>
        /// <exception cref="InvalidOperationException">Thrown if the application doesn't exist.</exception>
        public virtual Application GetApplicationById(ApplicationVersionId applicationId)
        {
            // Same match as FindApplicationById, but First throws InvalidOperationException when
            // nothing matches instead of returning null.
            return GetApplications().First(a => a.ApplicationId.HasValue && a.ApplicationId.Value.Value == applicationId.Value);
        }

        /// <summary>
        /// Return the collection of application IDs.
        /// </summary>
        /// <returns>The collection of application IDs.</returns>
        public virtual IReadOnlyCollection<ApplicationVersionId> GetApplicationIds()
        {
            // Applications without an ID are left out, so this can hold fewer entries than
            // GetApplications.
            return GetApplications().Where(a => a.ApplicationId.HasValue).Select(a => a.ApplicationId.Value).ToList().AsReadOnly();
        }

        #endregion

        #region Parameters

        /// <summary>
        /// Return true if the configuration has any parameters.
        /// </summary>
        public virtual bool HasParameters
        {
            get { return GetParameters().Count > 0; }
        }

        /// <summary>
        /// Retrieve all parameters of the applications, either standard or virtual.
        /// </summary>
        /// <returns>The collection of parameters.</returns>
        public virtual IReadOnlyCollection<Parameter> GetParameters()
        {
            // Parameters reachable from more than one application are collapsed with
            // EqualityComparers.Parameter, so Count and HasParameters reflect distinct parameters
            // rather than the sum over applications. Every lookup below rebuilds this list, so
            // callers in loops pay that cost each time.
            return GetApplications().SelectMany(a => a.GetParameters()).Distinct(EqualityComparers.Parameter).ToList().AsReadOnly();
        }

        /// <summary>
        /// Gets all parameters of a particular type.  If the parameter type collection is empty,
        /// nothing is included.
        /// </summary>
        /// <param name="types">The types of parameter to include.</param>
        /// <returns>A collection of parameters.</returns>
        public virtual IReadOnlyCollection<Parameter> GetParametersOfType(params ParameterType[] types)
        {
            if (types == null)
            {
                throw new ArgumentNullException("types");
            }

            // Membership is worked out once here instead of being scanned for each parameter;
            // duplicate entries in types have no effect, and an empty array matches nothing.
            bool incStandard = types.Contains(ParameterType.StandardParameter);
            bool incVirtual = types.Contains(ParameterType.VirtualParameter);

            return GetParameters().Where(p =>
            {
                switch (p.Type)
                {
                case ParameterType.StandardParameter: return incStandard;
                case ParameterType.VirtualParameter: return incVirtual;
                // Any parameter type other than the two checked above is always excluded, whatever
                // appears in types.
                default: return false;
                }
            }).ToList().AsReadOnly();
        }

        /// <summary>
        /// Get the tree structure of parameter groups.
        /// </summary>
        /// <returns>The tree structure.</returns>
        public virtual IReadOnlyCollection<IParameterTreeGroup> GetParameterGroups()
        {
            return GetApplications().TraverseParameterGroups().ToList().AsReadOnly();
        }

        /// <summary>
        /// Return true if a parameter exists with the specified identifier.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <returns>True if the parameter exists.</returns>
        public virtual bool HasParameterWithIdentifier(string identifier)
        {
            if (identifier == null)
            {
                throw new ArgumentNullException("identifier");
            }
            return FindParameterByIdentifier(identifier) != null;
        }

        /// <summary>
        /// Find a parameter by its identifier, or return null.
        /// </summary>
        /// <param name="identifier">The parameter identifier.</param>
        /// <returns>The parameter with the given identifier, or null if it doesn't exist.</returns>
        /// <exception cref="ArgumentNullException">Thrown if the identifier is null.</exception>
        public virtual Parameter FindParameterByIdentifier(string identifier)
        {
            if (identifier == null)
            {
                throw new ArgumentNullException("identifier");
            }
            // Identifiers are compared exactly; the first match in the de-duplicated parameter
            // list is returned.
            return GetParameters().FirstOrDefault(p => p.Identifier == identifier);
        }

        /// <summary>
        /// Given a collection of parameter identifiers, find the parameters that match those identifiers.
        /// </summary>
        /// <param name="identifiers">The identifiers.</param>
        /// <returns>A collection of matching parameters.</returns>
        public virtual IReadOnlyCollection<Parameter> FindParametersByIdentifiers(IEnumerable<string> identifiers)
        {
            if (identifiers == null)
            {
                throw new ArgumentNullException("identifiers");
            }
            // Duplicate identifiers in the input collapse here, so each matching parameter appears
            // at most once in the result.
            var set = new HashSet<string>(identifiers);
            return GetParameters().Where(p => set.Contains(p.Identifier)).ToList().AsReadOnly();
        }

        /// <summary>
        /// Retrieve the collection of parameter identifiers.
        /// </summary>
        /// <returns>The collection of parameter identifiers.</returns>
        public virtual IReadOnlyCollection<string> GetParameterIdentifiers()
        {
            // Not de-duplicated, unlike the name and unqualified identifier lists, because the
            // source parameters are already distinct.
            return GetParameters().Select(p => p.Identifier).ToList().AsReadOnly();
        }

        /// <summary>
        /// Return true of a parameter exists with the given identifier, without the
        /// application qualifier.
        /// </summary>
        /// <param name="identifierWithoutApp">The identifier without application qualifier.</param>
        /// <returns>True if a parameter exists.</returns>
        public virtual bool HasParameterWithIdentifierWithoutApp(string identifierWithoutApp)
        {
            if (identifierWithoutApp == null)
            {
                throw new ArgumentNullException("identifierWithoutApp");
            }
            return FindParametersByIdentifierWithoutApp(identifierWithoutApp).Count > 0;
        }

        /// <summary>
        /// Find a parameter by its identifier, without the application qualifier.  Note that the
        /// identifier can match parameters in several applications.
        /// </summary>
        /// <param name="identifierWithoutApp">The identifier without application qualifier.</param>
        /// <returns>The parameters with the given identifier sans the application identifier.</returns>
        public virtual IReadOnlyCollection<Parameter> FindParametersByIdentifierWithoutApp(string identifierWithoutApp)
        {
            if (identifierWithoutApp == null)
            {
                throw new ArgumentNullException("identifierWithoutApp");
            }
            // An identifier without its application qualifier can match parameters in several
            // applications, so all of them are returned.
            return GetParameters().Where(p => p.IdentifierWithoutApp == identifierWithoutApp).ToList().AsReadOnly();
        }

        /// <summary>
        /// Given a collection of parameter identifier without application qualifier, find the parameters that
        /// match those identifiers.
        /// </summary>
        /// <param name="identifiersWithoutApp">The identifiers.</param>
        /// <returns>A collection of matching parameters.</returns>
        public virtual IReadOnlyCollection<Parameter> FindParametersByIdentifiersWithoutApp(IEnumerable<string> identifiersWithoutApp)
        {
            if (identifiersWithoutApp == null)
            {
                throw new ArgumentNullException("identifiersWithoutApp");
            }
            var set = new HashSet<string>(identifiersWithoutApp);
            return GetParameters().Where(p => set.Contains(p.IdentifierWithoutApp)).ToList().AsReadOnly();
        }

        /// <summary>
        /// Retrieve the collection of parameter identifiers, without the application qualifier.
        /// </summary>
        /// <returns>The collection of parameter identifiers, without the application qualifier.</returns>
        public virtual IReadOnlyCollection<string> GetParameterIdentifiersWithoutApp()
        {
            // Distinct is needed because the same unqualified identifier can come from several
            // applications.
            return GetParameters().Select(p => p.IdentifierWithoutApp).Distinct().ToList().AsReadOnly();
        }

        /// <summary>
        /// Return true if a parameter exists with the given name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>True if the parameter exists.</returns>
        public virtual bool HasParameterWithName(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            return FindParametersByName(name).Count > 0;
        }

        /// <summary>
        /// Find a parameter by its name.  Note that there may be multiple parameters with the
        /// given name.
        /// </summary>
        /// <param name="name">The parameter name.</param>
        /// <returns>A collection of parameters with the given name.</returns>
        public virtual IReadOnlyCollection<Parameter> FindParametersByName(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            return GetParameters().Where(p => p.Name == name).ToList().AsReadOnly();
        }

        /// <summary>
        /// Given a collection of parameter names, find the parameters that match those names.
        /// </summary>
        /// <param name="names">The names.</param>
        /// <returns>A collection of matching parameters.</returns>
        public virtual IReadOnlyCollection<Parameter> FindParametersByNames(IEnumerable<string> names)
        {
            if (names == null)
            {
                throw new ArgumentNullException("names");
            }
            var set = new HashSet<string>(names);
            return GetParameters().Where(p => set.Contains(p.Name)).ToList().AsReadOnly();
        }

        /// <summary>
        /// Retrieve the collection of parameter names.
        /// </summary>
        /// <returns>The collection of parameter names.</returns>
        public virtual IReadOnlyCollection<string> GetParameterNames()
        {
            // Names are not unique across parameters, so duplicates are removed.
            return GetParameters().Select(p => p.Name).Distinct().ToList().AsReadOnly();
        }

        #endregion

        #region Channels

        /// <summary>
        /// Return true if the configuration has any channels.
        /// </summary>
        public virtual bool HasChannels
        {
            get { return GetChannels().Count > 0; }
        }

        /// <summary>
        /// Return the read-only collection of all channels.
        /// </summary>
        /// <returns>The collection of channels.</returns>
        public virtual IReadOnlyCollection<Channel> GetChannels()
        {
            // Channels can be shared between applications, so duplicates are collapsed with
            // EqualityComparers.Channel, and the first occurrence in application order is kept.
            return GetApplications().SelectMany(a => a.GetChannels()).Distinct(EqualityComparers.Channel).ToList().AsReadOnly();
        }

        /// <summary>
        /// Return the channel ID range for this configuration.  The channel ID range is the minimum and maximum channel IDs
        /// in this configuration, or null if there are no channels.
        /// </summary>
        public virtual ChannelIdRange? ChannelIdRange
        {
            get {
                // Taken once so the loop and the count check see the same snapshot; every call to
                // GetChannels rebuilds the list from the applications.
                var channels = GetChannels();
                // No channels means there is no meaningful range, so null is returned rather than
                // a range built from default values.
                if (channels.Count == 0)
                {
                    return null;
                }

                // The range is seeded from the first channel rather than from 0 and uint.MaxValue,
                // so a single channel gives a range whose minimum equals its maximum, e.g. one
                // channel with ID 7 yields (7, 7).
                uint min = channels.First().Id;
                uint max = min;

                foreach (var channel in channels)
                {
                    uint id = channel.Id;
                    if (id < min)
                    {
                        min = id;
                    }
                    if (id > max)
                    {
                        max = id;
                    }
                }

                return new ChannelIdRange(min, max);
            }
        }

        /// <summary>
        /// Finds a channel by its ID or returns null.
        /// </summary>
        /// <param name="id">The channel ID.</param>
        /// <returns>The channel or null.</returns>
        public virtual Channel FindChannelById(uint id)
        {
            return GetChannels().FirstOrDefault(c => c.Id == id);
        }

        /// <summary>
        /// Return a map of all channels with the given channel IDs.  If the channel ID
        /// doesn't exist, nothing is included in the map.
        /// </summary>
        /// <param name="ids">The channel IDs</param>
        public virtual IReadOnlyDictionary<uint, Channel> FindChannelsByIds(IEnumerable<uint> ids)
        {
            // No null check here, unlike the other bulk lookups; a null ids reaches the HashSet
            // constructor, which throws ArgumentNullException with its own parameter name.
            var set = new HashSet<uint>(ids);
            // ToDictionary throws ArgumentException if two channels share an ID, which can happen
            // only if EqualityComparers.Channel treats channels with the same ID as different. IDs
            // that match no channel are simply absent from the map.
            return new ReadOnlyDictionary<uint, Channel>(GetChannels().Where(c => set.Contains(c.Id)).ToDictionary(c => c.Id));
        }
        #endregion

        #region Conversions

        /// <summary>
        /// Return true if the configuration has any conversions.
        /// </summary>
        public virtual bool HasConversions
        {
            get { return GetConversions().Count > 0; }
        }

        /// <summary>
        /// Return the read-only collection of all conversions.
        /// </summary>
        /// <returns>The collection of conversions.</returns>
        public virtual IReadOnlyCollection<Conversion> GetConversions()
        {
            // Unlike parameters and channels, conversions are not de-duplicated, so one conversion
            // shared by two applications appears twice here and in GetConversionNames.
            return GetApplications().SelectMany(a => a.GetConversions()).ToList().AsReadOnly();
        }

        /// <summary>
        /// Returns just the rational conversions.
        /// </summary>
        /// <returns>The collection.</returns>
        public virtual IReadOnlyCollection<RationalConversion> GetRationalConversions()
        {
            return GetConversions().OfType<RationalConversion>().ToList().AsReadOnly();
        }

        /// <summary>
        /// Returns just the table conversions.
        /// </summary>
        /// <returns>The collection.</returns>
        public virtual IReadOnlyCollection<TableConversion> GetTableConversions()
        {
            return GetConversions().OfType<TableConversion>().ToList().AsReadOnly();
        }

        /// <summary>
        /// Returns just the text conversions.
        /// </summary>
        /// <returns>The collection.</returns>
        public virtual IReadOnlyCollection<TextConversion> GetTextConversions()
        {
            return GetConversions().OfType<TextConversion>().ToList().AsReadOnly();
        }

        /// <summary>
        /// Returns just the formula conversions.
        /// </summary>
        /// <returns>The collection.</returns>
        public virtual IReadOnlyCollection<FormulaConversion> GetFormulaConversions()
        {
            return GetConversions().OfType<FormulaConversion>().ToList().AsReadOnly();
        }

        /// <summary>
        /// Return true if a conversion exists with the given name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>True if the conversion exists.</returns>
        public virtual bool HasConversionWithName(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            return FindConversionByName(name) != null;
        }

        /// <summary>
        /// Find a conversion by name, or return null.
        /// </summary>
        /// <param name="name">The conversion name</param>
        /// <returns>The conversion, or null if it doesn't exist.</returns>
        /// <exception cref="ArgumentNullException">Thrown if the name is null.</exception>
        public virtual Conversion FindConversionByName(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            // Returns the first match in application order when several conversions share a name.
            return GetConversions().FirstOrDefault(p => p.Name == name);
        }

        /// <summary>
        /// Given a collection of conversion names, find the conversions that match those names.
        /// </summary>
        /// <param name="names">The names.</param>
        /// <returns>A collection of matching conversions.</returns>
        public virtual IReadOnlyCollection<Conversion> FindConversionsByNames(IEnumerable<string> names)
        {
            if (names == null)
            {
                throw new ArgumentNullException("names");
            }
            var set = new HashSet<string>(names);
            return GetConversions().Where(c => set.Contains(c.Name)).ToList().AsReadOnly();
        }

        /// <summary>
        /// Retrieve the collection of conversion names.
        /// </summary>
        /// <returns>The collection of conversion names.</returns>
        public virtual IReadOnlyCollection<string> GetConversionNames()
        {
            return GetConversions().Select(p => p.Name).ToList().AsReadOnly();
        }

        #endregion

        #region Error definitions

        /// <summary>
        /// Return the read-only collection of all error definitions.
        /// </summary>
        /// <returns>The collection of error definitions.</returns>
        public virtual IReadOnlyCollection<ErrorDefinition> GetErrorDefinitions()
        {
            // Not de-duplicated; a definition shared by two applications is counted twice by the
            // name and group lookups but not by the parameter-identifier lookups, which apply
            // Distinct.
            return GetApplications().SelectMany(a => a.GetErrorDefinitions()).ToList().AsReadOnly();
        }
        
        /// <summary>
        /// Returns true if there are error definitions.
        /// </summary>
        public virtual bool HasErrorDefinitions
        {
            get
            {
                return GetErrorDefinitions().Count > 0;
            }
        }

        /// <summary>
        /// Return true if some error definition has a current or logged error equal to the given parameter.
        /// </summary>
        /// <param name="parameterIdentifier">The parameter identifier.</param>
        /// <returns>True if a definition exists.</returns>
        public virtual bool HasErrorDefinitionWithParameterIdentifier(string parameterIdentifier)
        {
            if (parameterIdentifier == null)
            {
                throw new ArgumentNullException("parameterIdentifier");
            }
            return FindErrorDefinitionsByParameterIdentifier(parameterIdentifier).Count > 0;
        }

        /// <summary>
        /// Find an error definition that has a current or logged error equal to the given parameter.  Note there might
        /// be multiple error definitions.
        /// </summary>
        /// <param name="parameterIdentifier">The parameter identifier.</param>
        /// <returns>The collection of error definitions with current or logged errors named by the parameter.</returns>
        public virtual IReadOnlyCollection<ErrorDefinition> FindErrorDefinitionsByParameterIdentifier(string parameterIdentifier)
        {
            if (parameterIdentifier == null)
            {
                throw new ArgumentNullException("parameterIdentifier");
            }
            // One definition can name the identifier as both its current and its logged error; the
            // Distinct keeps it from being returned twice.
            return GetErrorDefinitions().Where(e => parameterIdentifier == e.CurrentErrorIdentifier || parameterIdentifier == e.LoggedErrorIdentifier).Distinct(EqualityComparers.ErrorDefinition).ToList().AsReadOnly();
        }

        /// <summary>
        /// Return all error definitions referring to error parameters in the identifier set.
        /// </summary>
        /// <param name="parameterIdentifiers">The parameter identifiers.</param>
        /// <returns>The collection of error definitions.</returns>
        public virtual IReadOnlyCollection<ErrorDefinition> FindErrorDefinitionsByParameterIdentifiers(IEnumerable<string> parameterIdentifiers)
        {
            if (parameterIdentifiers == null)
            {
                throw new ArgumentNullException("parameterIdentifiers");
            }

            var set = new HashSet<string>(parameterIdentifiers);

            // HashSet.Contains accepts null, so a definition with a null current or logged
            // identifier matches only when the set itself contains null.
            return GetErrorDefinitions().Where(e => set.Contains(e.CurrentErrorIdentifier) || set.Contains(e.LoggedErrorIdentifier)).Distinct(EqualityComparers.ErrorDefinition).ToList().AsReadOnly();
        }

        /// <summary>
        /// Return the distinct set of parameter identifiers referred to by an error definition.
        /// </summary>
        /// <returns>The set of parameter identifiers.</returns>
        public virtual IReadOnlyCollection<string> GetErrorDefinitionParameterIdentifiers()
        {
            // Current and logged identifiers are pooled into one list, nulls are dropped and
            // duplicates across both fields are removed, e.g. current "A", "B" and logged "B",
            // null give "A", "B".
            return GetErrorDefinitions().Select(e => e.CurrentErrorIdentifier).Concat(GetErrorDefinitions().Select(e => e.LoggedErrorIdentifier)).Where(pi => pi != null).Distinct().ToList().AsReadOnly();
        }

        /// <summary>
        /// Return true if a error definition exists with the given name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>True if the error definition exists.</returns>
        public virtual bool HasErrorDefinitionWithName(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            return FindErrorDefinitionByName(name) != null;
        }

        /// <summary>
        /// Return true if a error definition exists with the given group.
        /// </summary>
        /// <param name="group">The group name.</param>
        /// <returns>True if the error definition exists.</returns>
        public virtual bool HasErrorDefinitionWithGroup(string group)
        {
            if (group == null)
            {
                throw new ArgumentNullException("group");
            }
            return FindErrorDefinitionsByGroup(group).Count > 0;
        }

        /// <summary>
        /// Find the first error definition with the given name, or return null.
        /// </summary>
        /// <param name="name">The error definition name.</param>
        /// <returns>The error definition with the given name.</returns>
        public virtual ErrorDefinition FindErrorDefinitionByName(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            return GetErrorDefinitions().FirstOrDefault(e => e.Name == name);
        }

        /// <summary>
        /// Find the error definitions by its name.  Note that there may be multiple error definitions with the
        /// given name.
        /// </summary>
        /// <param name="name">The error definition name.</param>
        /// <returns>A collection of error definitions with the given name.</returns>
        public virtual IReadOnlyCollection<ErrorDefinition> FindErrorDefinitionsByName(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            return GetErrorDefinitions().Where(e => e.Name == name).ToList().AsReadOnly();
        }

        /// <summary>
        /// Given a collection of error definition names, find the error definitions that match those names.
        /// </summary>
        /// <param name="names">The names.</param>
        /// <returns>A collection of matching error definitions.</returns>
        public virtual IReadOnlyCollection<ErrorDefinition> FindErrorDefinitionsByNames(IEnumerable<string> names)
        {
            if (names == null)
            {
                throw new ArgumentNullException("names");
            }
            var set = new HashSet<string>(names);
            return GetErrorDefinitions().Where(e => set.Contains(e.Name)).ToList().AsReadOnly();
        }

        /// <summary>
        /// Find the error definitions by group.  Note that there may be multiple error definitions with the
        /// given group name.
        /// </summary>
        /// <param name="group">The error definition group.</param>
        /// <returns>A collection of error definitions with the given group.</returns>
        public virtual IReadOnlyCollection<ErrorDefinition> FindErrorDefinitionsByGroup(string group)
        {
            if (group == null)
            {
                throw new ArgumentNullException("group");
            }
            return GetErrorDefinitions().Where(e => e.Group == group).ToList().AsReadOnly();
        }

        /// <summary>
        /// Given a collection of group names, find the error definitions that match those names.
        /// </summary>
        /// <param name="groups">The group names.</param>
        /// <returns>A collection of matching error definitions.</returns>
        public virtual IReadOnlyCollection<ErrorDefinition> FindErrorDefinitionsByGroups(IEnumerable<string> groups)
        {
            if (groups == null)
            {
                throw new ArgumentNullException("groups");
            }
            var set = new HashSet<string>(groups);
            return GetErrorDefinitions().Where(e => set.Contains(e.Group)).ToList().AsReadOnly();
        }

        /// <summary>
        /// Retrieve the collection of error definition groups.
        /// </summary>
        /// <returns>The collection of error definition groups.</returns>
        public virtual IReadOnlyCollection<string> GetErrorDefinitionGroups()
        {
            // A null group is kept as one entry if any definition has no group.
            return GetErrorDefinitions().Select(p => p.Group).Distinct().ToList().AsReadOnly();
        }

        /// <summary>
        /// Retrieve the collection of error definition names.
        /// </summary>
        /// <returns>The collection of error definition names.</returns>
        public virtual IReadOnlyCollection<string> GetErrorDefinitionNames()
        {
            return GetErrorDefinitions().Select(p => p.Name).Distinct().ToList().AsReadOnly();
        }

        #endregion

        #region Event definitions

        /// <summary>
        /// Return the read-only collection of all event definitions.
        /// </summary>
        /// <returns>The collection of event definitions.</returns>
        public virtual IReadOnlyCollection<EventDefinition> GetEventDefinitions()
        {
            // Not de-duplicated, so the Distinct calls in the ID listings below are what keep
            // repeated IDs out.
            return GetApplications().SelectMany(a => a.GetEventDefinitions()).ToList().AsReadOnly();
        }
        

        /// <summary>
        /// Returns true if there are event definitions.
        /// </summary>
        public virtual bool HasEventDefinitions
        {
            get
            {
                return GetEventDefinitions().Count > 0;
            }
        }

        /// <summary>
        /// Return true if a event definition exists with the given ID.
        /// </summary>
        /// <param name="id">The ID.</param>
        /// <returns>True if the event definition exists.</returns>
        public virtual bool HasEventDefinitionWithId(int id)
        {
            return FindEventDefinitionById(id) != null;
        }

        /// <summary>
        /// Find an event definition by its ID.
        /// </summary>
        /// <param name="id">The event definition ID.</param>
        /// <returns> The event definition with the given ID.</returns>
        public virtual EventDefinition FindEventDefinitionById(int id)
        {
            // IDs are matched without the application name, so when several applications define
            // the same ID this returns the first in application order; use
            // FindEventDefinitionByQualifiedId to tell them apart.
            return GetEventDefinitions().FirstOrDefault(e => e.Id == id);
        }

        /// <summary>
        /// Given a collection of event definition IDs, find the event definitions that match those IDs.
        /// </summary>
        /// <param name="ids">The event IDs.</param>
        /// <returns>A collection of matching event definitions.</returns>
        public virtual IReadOnlyCollection<EventDefinition> FindEventDefinitionsByIds(IEnumerable<int> ids)
        {
            if (ids == null)
            {
                throw new ArgumentNullException("ids");
            }
            var set = new HashSet<int>(ids);
            return GetEventDefinitions().Where(e => set.Contains(e.Id)).ToList().AsReadOnly();
        }

        /// <summary>
        /// Retrieve the collection of event definition IDs.
        /// </summary>
        /// <returns>The collection of event definition IDs.</returns>
        public virtual IReadOnlyCollection<int> GetEventDefinitionIds()
        {
            return GetEventDefinitions().Select(e => e.Id).Distinct().ToList().AsReadOnly();
        }

        /// <summary>
        /// Return true if a event definition exists with the given ID code.
        /// </summary>
        /// <param name="idCode">The ID code.</param>
        /// <returns>True if the event definition exists.</returns>
        public virtual bool HasEventDefinitionWithIdCode(string idCode)
        {
            if (idCode == null)
            {
                throw new ArgumentNullException("idCode");
            }
            return FindEventDefinitionByIdCode(idCode) != null;
        }

        /// <summary>
        /// Find an event definition by its ID code.
        /// </summary>
        /// <param name="idCode">The event definition ID code.</param>
        /// <returns>The event definition with the given ID code.</returns>
        public virtual EventDefinition FindEventDefinitionByIdCode(string idCode)
        {
            if (idCode == null)
            {
                throw new ArgumentNullException("idCode");
            }
            return GetEventDefinitions().FirstOrDefault(e => e.IdCode == idCode);
        }

        /// <summary>
        /// Given a collection of event definition ID codes, find the event definitions that match those ID codes.
        /// </summary>
        /// <param name="idCodes">The ID codes.</param>
        /// <returns>A collection of matching event definitions.</returns>
        public virtual IReadOnlyCollection<EventDefinition> FindEventDefinitionsByIdCodes(IEnumerable<string> idCodes)
        {
            if (idCodes == null)
            {
                throw new ArgumentNullException("idCodes");
            }
            var set = new HashSet<string>(idCodes);
            return GetEventDefinitions().Where(e => set.Contains(e.IdCode)).ToList().AsReadOnly();
        }

        /// <summary>
        /// Retrieve the collection of event definition ID codes.
        /// </summary>
        /// <returns>The collection of event definition ID codes.</returns>
        public virtual IReadOnlyCollection<string> GetEventDefinitionIdCodes()
        {
            // No Distinct here, unlike GetEventDefinitionIds, so repeated ID codes appear once per
            // definition.
            return GetEventDefinitions().Select(e => e.IdCode).ToList().AsReadOnly();
        }

        /// <summary>
        /// Return true if a event definition exists with the given qualified ID.
        /// </summary>
        /// <param name="applicationName">The application name.</param>
        /// <param name="id">The ID.</param>
        /// <returns>True if the event definition exists.</returns>
        public virtual bool HasEventDefinitionWithQualifiedId(string applicationName, int id)
        {
            if (applicationName == null)
            {
                throw new ArgumentNullException("applicationName");
            }
            return FindEventDefinitionByQualifiedId(applicationName, id) != null;
        }

        /// <summary>
        /// Find a event definition by its qualified ID.
        /// </summary>
        /// <param name="applicationName">The application name.</param>
        /// <param name="id">The event definition ID.</param>
        /// <returns>The event definition with the given qualified ID.</returns>
        public virtual EventDefinition FindEventDefinitionByQualifiedId(string applicationName, int id)
        {
            if (applicationName == null)
            {
                throw new ArgumentNullException("applicationName");
            }
            // Both the ID and the owning application name must match, which tells apart
            // definitions that share an ID across applications.
            return GetEventDefinitions().FirstOrDefault(e => e.Id == id && e.ApplicationName == applicationName);
        }

        /// <summary>
        /// Given a collection of qualified event definition IDs, find the event definitions that match those IDs.
        /// </summary>
        /// <param name="qualifiedIds">The qualified IDs.</param>
        /// <returns>A collection of matching event definitions.</returns>
        public virtual IReadOnlyCollection<EventDefinition> FindEventDefinitionsByQualifiedIds(IEnumerable<Tuple<string, int>> qualifiedIds)
        {
            if (qualifiedIds == null)
            {
                throw new ArgumentNullException("qualifiedIds");
            }
            // Materialised once so the input is enumerated a single time, even though it is read
            // both here for the ID set and again for every event definition.
            var qualifiedList = qualifiedIds.ToList();

            var idSet = new HashSet<int>(qualifiedList.Select(t => t.Item2));

            // The HashSet pre-check filters most definitions cheaply by ID before the linear scan
            // of qualifiedList; Tuple equality compares both items by value, so a match needs both
            // the application name and the ID to agree.
            return GetEventDefinitions().Where(e => idSet.Contains(e.Id) && qualifiedList.Contains(new Tuple<string, int>(e.ApplicationName, e.Id))).ToList().AsReadOnly();
        }

        /// <summary>
        /// Retrieve the collection of qualified event definition IDs.
        /// </summary>
        /// <returns>The collection of qualified event definition IDs.</returns>
        public virtual IReadOnlyDictionary<string, IReadOnlyCollection<int>> GetEventDefinitionQualifiedIds()
        {
            // Keys are application names, so GroupBy with ToDictionary relies on each group key
            // being distinct, which GroupBy guarantees; a null ApplicationName would make
            // ToDictionary throw ArgumentNullException. Each application's ID list is
            // de-duplicated on its own, so the same ID can appear under two applications.
            return GetEventDefinitions().GroupBy(e => e.ApplicationName).ToDictionary(g => g.Key, g => (IReadOnlyCollection<int>)g.Select(e => e.Id).Distinct().ToList().AsReadOnly());
        }

        #endregion
    }
}
