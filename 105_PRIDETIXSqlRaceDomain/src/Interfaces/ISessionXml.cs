/*
 * Exposes session content as an XElement.
 */
using System.Xml.Linq;

namespace PRIDETIX.SqlRace.Domain.Interfaces
{
    internal interface ISessionXml
    {
        XElement Xml { get; }
    }
}
