/*
 * Maps between XDocument content and Xfn2FunctionDto in both directions.
 */
using System.Xml.Linq;

namespace PRIDETIX.SqlRace.Domain.Functions.Persistence;

internal interface IXfn2FunctionXmlSerializer
{
    Xfn2FunctionDto Deserialize(XDocument content);

    XDocument Serialize(Xfn2FunctionDto dto);
}
