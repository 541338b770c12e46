/*
 * Rebuilds a session's configuration from its XML by reading each section with helpers inherited
 * from the base class and adding the results between BeginConfiguration and EndConfiguration.
 * Application groups are added before the parameter groups nested in them, and conversions come
 * before the parameters that refer to them. Plain and virtual parameters are added before
 * channels, error definitions and event definitions. RDA details from both parameter lists are
 * applied only after configuration ends.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Serialization {
    internal class SessionXmlSerializer : SessionXmlSerializerBase, ISessionXmlSerializer {
        /// <summary>
        /// Deserializes the session configuration.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="sessionXml">The session XML.</param>
        /// <param name="serializationVersion">The serialization version.</param>
        public void DeserializeConfiguration(Session session, XElement sessionXml, Version serializationVersion) {
            session.BeginConfiguration();
            CreateApplicationGroupsFromXml(sessionXml, serializationVersion).ForEach(session.AddGroup);
            // Parameter groups are nested inside each applicationGroup element, so they are read
            // once per application group rather than from the session root.
            foreach (var applicationGroupContainer in sessionXml.MatchingElements("ApplicationGroups", "applicationGroup")) {
                CreateParameterGroupsFromXml(applicationGroupContainer, "parameterGroups", "parameterGroup", serializationVersion).ForEach(session.AddParameterGroup);
            }
            CreateConversionsFromSessionXml(sessionXml, serializationVersion).ForEach(session.AddConversion);
            var parameterBases = CreateParametersFromSessionXml(sessionXml, serializationVersion);
            parameterBases.ForEach(session.AddParameter);
            var virtualParameters = CreateVirtualParametersFromSessionXml(sessionXml, serializationVersion);
            virtualParameters.ForEach(session.AddParameter);
            // The map is built while both parameter lists are at hand, but it is only used after
            // EndConfiguration.
            var rdaInformationMap = CollateRdaDetails(parameterBases, virtualParameters);
            // Only elements whose type attribute equals the Parameter class name are read for
            // channels. Virtual parameter elements carry the VirtualParameter type name and are
            // skipped here.
            foreach (var xParameterBase in sessionXml.MatchingElements("Parameters", "parameterBase").Where(x => x.AttributeStringValue("type") == typeof(Parameter).Name)) {
                CreateChannelsFromSessionXml(xParameterBase, "channels", "channel", serializationVersion).ForEach(session.AddChannel);
            }
            CreateErrorDefinitionsFromXml(sessionXml).ForEach(session.AddErrorDefinition);
            CreateEventDefinitionsFromXml(sessionXml, serializationVersion).ForEach(session.AddEventDefinition);
            session.EndConfiguration();

            // These RDA updates run after EndConfiguration, once every parameter has been added to
            // the session.
            foreach (var rda in rdaInformationMap) {
                session.UpdateRdaParameters(rda.Key, rda.Value);
            }
        }
    }
}
