/*
 * Converts a session to and from XML, reading configuration and entities in separate versioned
 * calls and writing an optional parameter subset and requested entities.
 */
using PRIDETIX.SqlRace.Domain.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
	using System.Collections.Generic;
	using System.Xml.Linq;

	internal interface ISessionXmlSerializer
	{
		void DeserializeConfiguration(Session session, XElement sessionXml, System.Version serializationVersion);
		void DeserializeEntities(Session session, XElement sessionXml, SessionEntities entitiesRequested, System.Version serializationVersion);
		XElement Serialize(Session session, List<string> parameterSubSet, SessionEntities entitiesRequested);
	}
}
