using System.Data;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    /// <summary>
    /// Reads every item of configuration sets in a server database through the item data accesses for
    /// the file's schema.
    /// </summary>
    internal class SqlServerConfigurationSetChildItemsDal : DataAccessBase, IConfigurationSetChildItemsDal
    {
        /// <summary>
        /// Kept because the factory needs the whole context to build the item data accesses.
        /// </summary>
        private readonly ConnectionContextBase connectionContext;

        public SqlServerConfigurationSetChildItemsDal(ConnectionContextBase connectionContext)
            : base(connectionContext.ConnectionString)
        {
            this.connectionContext = connectionContext;
        }

        public void GetAllItems(
            int id,
            string minimumVersionToRead,
            bool decrypt,
            out List<ConversionBase> conversions,
            out List<EventDefinition> eventDefinitions,
            out List<ErrorDefinition> errorDefinitions,
            out List<ApplicationGroup> applicationGroups,
            out List<ParameterBase> parameters,
            out List<ParameterGroup> allParameterGroups,
            out Dictionary<uint, IChannel> channels)
        {
            // System.Version throws on null or on text not in major.minor form. The parsed version
            // picks the data access used for each item kind.
            var version = new System.Version(minimumVersionToRead);
            conversions = DataAccessFactory.GetInstance<IConfigurationSetItemDal<ConversionBase>>(version, connectionContext).GetItems(id);
            eventDefinitions = DataAccessFactory.GetInstance<IConfigurationSetItemDal<EventDefinition>>(version, connectionContext).GetItems(id);
            errorDefinitions = DataAccessFactory.GetInstance<IConfigurationSetItemDal<ErrorDefinition>>(version, connectionContext).GetItems(id);
            // Parameter groups come back through the out argument along with their application
            // groups.
            applicationGroups = DataAccessFactory.GetInstance<IGroupDal>(version, connectionContext).GetItems(id, out allParameterGroups);
            parameters = DataAccessFactory.GetInstance<IParameterDal>(version, connectionContext).GetItems(id, out channels, decrypt);
        }

        /// <summary>
        /// One full read per id, so the number of queries grows with the number of ids. A repeated
        /// id is read again and replaces its earlier entry; an empty list gives empty dictionaries.
        /// </summary>
        public void GetAllItems(
            List<int> ids,
            string minimumVersionToRead,
            bool decrypt,
            out Dictionary<int, List<ConversionBase>> conversions,
            out Dictionary<int, List<EventDefinition>> eventDefinitions,
            out Dictionary<int, List<ErrorDefinition>> errorDefinitions,
            out Dictionary<int, List<ApplicationGroup>> applicationGroups,
            out Dictionary<int, List<ParameterBase>> parameters,
            out Dictionary<int, List<ParameterGroup>> allParameterGroups,
            out Dictionary<int, Dictionary<uint, IChannel>> channels)
        {
            conversions = new Dictionary<int, List<ConversionBase>>();
            eventDefinitions = new Dictionary<int, List<EventDefinition>>();
            errorDefinitions = new Dictionary<int, List<ErrorDefinition>>();
            applicationGroups = new Dictionary<int, List<ApplicationGroup>>();
            parameters = new Dictionary<int, List<ParameterBase>>();
            allParameterGroups = new Dictionary<int, List<ParameterGroup>>();
            channels = new Dictionary<int, Dictionary<uint, IChannel>>();
            foreach (var id in ids)
            {
                GetAllItems(id, minimumVersionToRead, decrypt,
                            out var setConversions, out var setEventDefinitions, out var setErrorDefinitions,
                            out var setApplicationGroups, out var setParameters, out var setParameterGroups, out var setChannels);
                conversions[id] = setConversions;
                eventDefinitions[id] = setEventDefinitions;
                errorDefinitions[id] = setErrorDefinitions;
                applicationGroups[id] = setApplicationGroups;
                parameters[id] = setParameters;
                allParameterGroups[id] = setParameterGroups;
                channels[id] = setChannels;
            }
        }
    }
}
