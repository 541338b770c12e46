/*
 * Converts IFunctionDefinition to and from XmlFile; Supports reports whether a given definition is
 * accepted.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Functions.Persistence;

internal interface IXfnFunctionXmlConverter
{
    IFunctionDefinition FromXml(XmlFile xmlFile, Func<Guid, IFunctionDefinition> createFunctionDef);

    bool Supports(IFunctionDefinition functionDefinition);

    XmlFile ToXml(IFunctionDefinition functionDef);
}
