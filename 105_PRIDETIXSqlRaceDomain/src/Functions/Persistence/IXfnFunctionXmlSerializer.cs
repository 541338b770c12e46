/*
 * Generic XDocument round trip for any DTO type implementing IXfnFunctionDto.
 */
using System.Xml.Linq;

namespace PRIDETIX.SqlRace.Domain.Functions.Persistence;

internal interface IXfnFunctionXmlSerializer<TDto> where TDto : IXfnFunctionDto
{
    TDto Deserialize(XDocument element);

    XDocument Serialize(TDto dto);
}
