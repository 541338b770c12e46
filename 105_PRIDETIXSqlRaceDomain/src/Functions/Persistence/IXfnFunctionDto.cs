/*
 * The constraint DTOs must meet for IXfnFunctionXmlSerializer, each carrying its own
 * XmlSerializerNamespaces.
 */
using System.Xml.Serialization;

namespace PRIDETIX.SqlRace.Domain.Functions.Persistence;

internal interface IXfnFunctionDto
{
    XmlSerializerNamespaces Namespaces { get; }
}
