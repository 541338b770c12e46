using System.Collections.Generic;
using System.Xml.Linq;

namespace PRIDETIX.SqlRace.Domain.Repositories.Groups
{
    /// <summary>
    /// Encapsulates the retrieving and saving of <see cref="ApplicationGroup"/>
    /// instances using a database.
    /// </summary>
    internal interface IGroupDal
    {
        /// <summary>
        /// The group is passed as XML, and the method returns an int for the stored group.
        /// </summary>
        int AddApplicationGroup(XElement groupXml, int sessionId);
        List<ApplicationGroup> GetApplicationGroupsBySessionId(int sessionId);
    }
}
