/*
 * Rebuilds a session's configuration from its XML between BeginConfiguration and EndConfiguration.
 * Base-class helpers create application groups, parameter groups, conversions, parameters, virtual
 * parameters, channels, error definitions and event definitions, and each is added to the session
 * in that order. RDA details collated from the parameters are applied only after EndConfiguration.
 */
using System;
using System.Xml.Linq;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class SessionXmlSerializerV2 : SessionXmlSerializerBase, ISessionXmlSerializer
    {
        public void DeserializeConfiguration(Session session, XElement sessionXml, Version serializationVersion)
        {
            session.BeginConfiguration();
            
            CreateApplicationGroupsFromXml(sessionXml, serializationVersion).ForEach(session.AddGroup);
            CreateParameterGroupsFromXml(sessionXml, serializationVersion).ForEach(session.AddParameterGroup);
            CreateConversionsFromSessionXml(sessionXml, serializationVersion).ForEach(session.AddConversion);
            
            // Both parameter lists are kept in variables because the RDA collation below needs
            // real and virtual parameters together after they are added.
            var parameters = CreateParametersFromSessionXml(sessionXml, serializationVersion);
            parameters.ForEach(session.AddParameter);

            var virtualParameters = CreateVirtualParametersFromSessionXml(sessionXml, serializationVersion);
            virtualParameters.ForEach(session.AddParameter);

            // now associate any required RDA info and their individual parameters
            var rdaParameters = CollateRdaDetails(parameters, virtualParameters);

            CreateChannelsFromSessionXml(sessionXml, serializationVersion).ForEach(session.AddChannel);
            
            CreateErrorDefinitionsFromXml(sessionXml).ForEach(session.AddErrorDefinition);
            CreateEventDefinitionsFromXml(sessionXml, serializationVersion).ForEach(session.AddEventDefinition);
            
            session.EndConfiguration();
            foreach (var rda in rdaParameters)
            {
                session.UpdateRdaParameters(rda.Key, rda.Value);
            }
        }
    }
}
