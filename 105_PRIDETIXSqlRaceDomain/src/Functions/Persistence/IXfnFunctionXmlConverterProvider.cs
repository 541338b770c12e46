/*
 * Picks an IXfnFunctionXmlConverter either from XML document content or from a function
 * definition.
 */
using System.Xml.Linq;

namespace PRIDETIX.SqlRace.Domain.Functions.Persistence;

internal interface IXfnFunctionXmlConverterProvider
{
    IXfnFunctionXmlConverter GetByContent(XDocument content);

    IXfnFunctionXmlConverter GetByFunctionDefinition(IFunctionDefinition functionDefinition);
}
