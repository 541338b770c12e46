/*
 * Maps between XDocument content and Xfn1FunctionDto in both directions.
 */
using System.Xml.Linq;

namespace PRIDETIX.SqlRace.Domain.Functions.Persistence;

internal interface IXfn1FunctionXmlSerializer
{
    Xfn1FunctionDto Deserialize(XDocument content);

    XDocument Serialize(Xfn1FunctionDto dto);
}
