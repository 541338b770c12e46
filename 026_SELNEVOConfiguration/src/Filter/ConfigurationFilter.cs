/*
 * Serves as the base for configuration decorators: it holds one wrapped configuration and answers
 * every query by forwarding the call with the same arguments and returning the result unchanged. A
 * subclass overrides only the members whose results it alters and reaches the wrapped data through
 * base calls, which end up here. ChannelOffsetConfigurationFilter, for example, overrides channel,
 * application and parameter queries and leaves conversions, error and event definitions to this
 * class. No member here caches or copies anything, so each call reaches the wrapped configuration
 * afresh.
 */
namespace SELNEVO.Configuration.Filter
{
    using RationalEntities = SELNEVO.Configuration;
    using TableEntities = SELNEVO.Configuration;
    using TextEntities = SELNEVO.Configuration;
    using FormulaEntities = SELNEVO.Configuration;
    using System;
    using System.Collections.Generic;

    public abstract class ConfigurationFilter : Configuration
    {
        /// <summary>
        /// Never null after construction, so the forwarding members below call it without checks;
        /// being private, it is reached by subclasses only through base member calls.
        /// </summary>
        private readonly Configuration config;

        protected ConfigurationFilter(Configuration config)
        {
            // A null configuration fails here with ArgumentNullException rather than later with a
            // NullReferenceException inside some forwarded call.
            this.config = config ?? throw new ArgumentNullException(nameof(config));
        }

        #region Configuration Overriden Members

        /// <summary>
        /// Returns the wrapped applications as they are; a subclass that changes application
        /// contents has to override this and the application lookups together, as the
        /// channel-offset subclass does, so both paths give the same objects' view.
        /// </summary>
        public override IReadOnlyCollection<Application> GetApplications()
        {
            return config.GetApplications();
        }

        public override IReadOnlyCollection<Parameter> GetParameters()
        {
            return config.GetParameters();
        }

        /// <summary>
        /// ChannelOffsetConfigurationFilter reaches this only through base.GetChannels inside its
        /// Lazy factory, so for that subclass this forwarder runs once per filter instance.
        /// </summary>
        public override IReadOnlyCollection<Channel> GetChannels()
        {
            return config.GetChannels();
        }

        /// <summary>
        /// The channel-offset subclass does not override the conversion, error and event queries,
        /// so for it they return the wrapped objects as they are through these forwarders.
        /// </summary>
        public override IReadOnlyCollection<Conversion> GetConversions()
        {
            return config.GetConversions();
        }

        public override IReadOnlyCollection<EventDefinition> GetEventDefinitions()
        {
            return config.GetEventDefinitions();
        }

        public override IReadOnlyCollection<ErrorDefinition> GetErrorDefinitions()
        {
            return config.GetErrorDefinitions();
        }

        #endregion Configuration Overriden Members

        #region Application Overriden Members

        public override Application FindApplicationByName(string name)
        {
            return config.FindApplicationByName(name);
        }

        public override Application FindApplicationById(ApplicationVersionId applicationId)
        {
            return config.FindApplicationById(applicationId);
        }

        public override Application GetApplicationById(ApplicationVersionId applicationId)
        {
            return config.GetApplicationById(applicationId);
        }

        public override Application GetApplicationByName(string name)
        {
            return config.GetApplicationByName(name);
        }

        /// <summary>
        /// Application ids and names forward unaltered; the channel-offset subclass leaves them
        /// here because it shifts only channel ids.
        /// </summary>
        public override IReadOnlyCollection<ApplicationVersionId> GetApplicationIds()
        {
            return config.GetApplicationIds();
        }

        public override IReadOnlyCollection<string> GetApplicationNames()
        {
            return config.GetApplicationNames();
        }

        #endregion Application Overriden Members

        #region ParameterContainer Overriden Members

        /// <summary>
        /// The Has checks and the name or identifier listings answer straight from the wrapped
        /// configuration, so a subclass that hides parameters would need to override them as well
        /// to agree with its Find results.
        /// </summary>
        public override bool HasParameterWithIdentifierWithoutApp(string identifierWithoutApp)
        {
            return config.HasParameterWithIdentifierWithoutApp(identifierWithoutApp);
        }

        public override bool HasParameters
        {
            get { return config.HasParameters; }
        }

        /// <summary>
        /// The params array is passed on as that same array, so the wrapped configuration sees
        /// exactly the types the caller gave, including an empty array.
        /// </summary>
        public override IReadOnlyCollection<Parameter> GetParametersOfType(params ParameterType[] types)
        {
            return config.GetParametersOfType(types);
        }

        public override IReadOnlyCollection<IParameterTreeGroup> GetParameterGroups()
        {
            return config.GetParameterGroups();
        }

        public override bool HasParameterWithIdentifier(string identifier)
        {
            return config.HasParameterWithIdentifier(identifier);
        }

        public override Parameter FindParameterByIdentifier(string identifier)
        {
            return config.FindParameterByIdentifier(identifier);
        }

        /// <summary>
        /// The identifier sequence is handed over without being enumerated here, so any deferred
        /// query a caller passes is evaluated only by the wrapped configuration.
        /// </summary>
        public override IReadOnlyCollection<Parameter> FindParametersByIdentifiers(IEnumerable<string> identifiers)
        {
            return config.FindParametersByIdentifiers(identifiers);
        }

        public override IReadOnlyCollection<Parameter> FindParametersByIdentifierWithoutApp(string identifierWithoutApp)
        {
            return config.FindParametersByIdentifierWithoutApp(identifierWithoutApp);
        }

        public override IReadOnlyCollection<Parameter> FindParametersByIdentifiersWithoutApp(IEnumerable<string> identifiersWithoutApp)
        {
            return config.FindParametersByIdentifiersWithoutApp(identifiersWithoutApp);
        }

        public override IReadOnlyCollection<string> GetParameterIdentifiers()
        {
            return config.GetParameterIdentifiers();
        }

        public override IReadOnlyCollection<string> GetParameterIdentifiersWithoutApp()
        {
            return config.GetParameterIdentifiersWithoutApp();
        }

        public override bool HasParameterWithName(string name)
        {
            return config.HasParameterWithName(name);
        }

        public override IReadOnlyCollection<Parameter> FindParametersByName(string name)
        {
            return config.FindParametersByName(name);
        }

        public override IReadOnlyCollection<Parameter> FindParametersByNames(IEnumerable<string> names)
        {
            return config.FindParametersByNames(names);
        }

        public override IReadOnlyCollection<string> GetParameterNames()
        {
            return config.GetParameterNames();
        }

        #endregion ParameterContainer Overriden Members

        #region ChannelContainer Overriden Members

        /// <summary>
        /// Expression-bodied forwarders read the wrapped property on each access rather than
        /// storing its value.
        /// </summary>
        public override bool HasChannels => config.HasChannels;

        /// <summary>
        /// The channel-offset subclass reads this through base.ChannelIdRange and moves both ends
        /// by its offset, so this reports the wrapped configuration's own unshifted range.
        /// </summary>
        public override ChannelIdRange? ChannelIdRange => config.ChannelIdRange;

        /// <summary>
        /// Takes an id in the wrapped configuration's own numbering; a subclass that renumbers
        /// channels translates before calling here, as the channel-offset subclass does by
        /// subtracting its offset.
        /// </summary>
        public override Channel FindChannelById(uint id)
        {
            return config.FindChannelById(id);
        }

        /// <summary>
        /// The channel-offset subclass passes a deferred LINQ query here, so its range filter and
        /// subtraction run inside the wrapped configuration's enumeration of the ids.
        /// </summary>
        public override IReadOnlyDictionary<uint, Channel> FindChannelsByIds(IEnumerable<uint> ids)
        {
            return config.FindChannelsByIds(ids);
        }

        #endregion ChannelContainer Overriden Members

        #region ConversionContainer Overriden Members

        /// <summary>
        /// Conversions are forwarded by kind as well as by name; the per-kind lists and the
        /// combined GetConversions list all come straight from the wrapped configuration.
        /// </summary>
        public override bool HasConversions => config.HasConversions;

        public override IReadOnlyCollection<RationalEntities.RationalConversion> GetRationalConversions()
        {
            return config.GetRationalConversions();
        }

        public override IReadOnlyCollection<TableEntities.TableConversion> GetTableConversions()
        {
            return config.GetTableConversions();
        }

        public override IReadOnlyCollection<TextEntities.TextConversion> GetTextConversions()
        {
            return config.GetTextConversions();
        }

        public override IReadOnlyCollection<FormulaEntities.FormulaConversion> GetFormulaConversions()
        {
            return config.GetFormulaConversions();
        }

        public override bool HasConversionWithName(string name)
        {
            return config.HasConversionWithName(name);
        }

        public override Conversion FindConversionByName(string name)
        {
            return config.FindConversionByName(name);
        }

        public override IReadOnlyCollection<Conversion> FindConversionsByNames(IEnumerable<string> names)
        {
            return config.FindConversionsByNames(names);
        }

        public override IReadOnlyCollection<string> GetConversionNames()
        {
            return config.GetConversionNames();
        }

        #endregion ConversionContainer Overriden Members

        #region ErrorDefinitionContainer Overriden Members

        /// <summary>
        /// Error definitions are looked up by parameter identifier, name or group, each with
        /// single, plural and listing forms, and every one of them forwards as is.
        /// </summary>
        public override bool HasErrorDefinitions => config.HasErrorDefinitions;

        public override bool HasErrorDefinitionWithParameterIdentifier(string parameterIdentifier)
        {
            return config.HasErrorDefinitionWithParameterIdentifier(parameterIdentifier);
        }

        public override IReadOnlyCollection<ErrorDefinition> FindErrorDefinitionsByParameterIdentifier(string parameterIdentifier)
        {
            return config.FindErrorDefinitionsByParameterIdentifier(parameterIdentifier);
        }

        public override IReadOnlyCollection<ErrorDefinition> FindErrorDefinitionsByParameterIdentifiers(IEnumerable<string> parameterIdentifiers)
        {
            return config.FindErrorDefinitionsByParameterIdentifiers(parameterIdentifiers);
        }

        public override IReadOnlyCollection<string> GetErrorDefinitionParameterIdentifiers()
        {
            return config.GetErrorDefinitionParameterIdentifiers();
        }

        public override ErrorDefinition FindErrorDefinitionByName(string name)
        {
            return config.FindErrorDefinitionByName(name);
        }

        public override IReadOnlyCollection<ErrorDefinition> FindErrorDefinitionsByName(string name)
        {
            return config.FindErrorDefinitionsByName(name);
        }

        public override IReadOnlyCollection<ErrorDefinition> FindErrorDefinitionsByNames(IEnumerable<string> names)
        {
            return config.FindErrorDefinitionsByNames(names);
        }

        public override bool HasErrorDefinitionWithName(string name)
        {
            return config.HasErrorDefinitionWithName(name);
        }

        public override bool HasErrorDefinitionWithGroup(string group)
        {
            return config.HasErrorDefinitionWithGroup(group);
        }

        public override IReadOnlyCollection<ErrorDefinition> FindErrorDefinitionsByGroup(string group)
        {
            return config.FindErrorDefinitionsByGroup(group);
        }

        public override IReadOnlyCollection<ErrorDefinition> FindErrorDefinitionsByGroups(IEnumerable<string> groups)
        {
            return config.FindErrorDefinitionsByGroups(groups);
        }

        public override IReadOnlyCollection<string> GetErrorDefinitionNames()
        {
            return config.GetErrorDefinitionNames();
        }

        public override IReadOnlyCollection<string> GetErrorDefinitionGroups()
        {
            return config.GetErrorDefinitionGroups();
        }

        #endregion ErrorDefinitionContainer Overriden Members

        #region EventDefinitionContainer Overriden Members

        /// <summary>
        /// Event definitions are reached by integer id, by id code string, or by an application
        /// name paired with an id; the wrapped configuration decides how each is matched.
        /// </summary>
        public override bool HasEventDefinitions => config.HasEventDefinitions;

        public override bool HasEventDefinitionWithId(int id)
        {
            return config.HasEventDefinitionWithId(id);
        }

        public override EventDefinition FindEventDefinitionById(int id)
        {
            return config.FindEventDefinitionById(id);
        }

        public override IReadOnlyCollection<EventDefinition> FindEventDefinitionsByIds(IEnumerable<int> ids)
        {
            return config.FindEventDefinitionsByIds(ids);
        }

        public override IReadOnlyCollection<int> GetEventDefinitionIds()
        {
            return config.GetEventDefinitionIds();
        }

        public override bool HasEventDefinitionWithIdCode(string idCode)
        {
            return config.HasEventDefinitionWithIdCode(idCode);
        }

        public override EventDefinition FindEventDefinitionByIdCode(string idCode)
        {
            return config.FindEventDefinitionByIdCode(idCode);
        }

        public override IReadOnlyCollection<EventDefinition> FindEventDefinitionsByIdCodes(IEnumerable<string> idCodes)
        {
            return config.FindEventDefinitionsByIdCodes(idCodes);
        }

        public override IReadOnlyCollection<string> GetEventDefinitionIdCodes()
        {
            return config.GetEventDefinitionIdCodes();
        }

        public override bool HasEventDefinitionWithQualifiedId(string applicationName, int id)
        {
            return config.HasEventDefinitionWithQualifiedId(applicationName, id);
        }

        public override EventDefinition FindEventDefinitionByQualifiedId(string applicationName, int id)
        {
            return config.FindEventDefinitionByQualifiedId(applicationName, id);
        }

        /// <summary>
        /// Each tuple carries a string and an int in the same order that
        /// FindEventDefinitionByQualifiedId takes them as separate arguments.
        /// </summary>
        public override IReadOnlyCollection<EventDefinition> FindEventDefinitionsByQualifiedIds(IEnumerable<Tuple<string, int>> qualifiedIds)
        {
            return config.FindEventDefinitionsByQualifiedIds(qualifiedIds);
        }

        /// <summary>
        /// The dictionary comes back as the wrapped configuration built it, with a collection of
        /// int ids under each string key.
        /// </summary>
        public override IReadOnlyDictionary<string, IReadOnlyCollection<int>> GetEventDefinitionQualifiedIds()
        {
            return config.GetEventDefinitionQualifiedIds();
        }
        #endregion EventDefinitionContainer Overriden Members
    }
}
