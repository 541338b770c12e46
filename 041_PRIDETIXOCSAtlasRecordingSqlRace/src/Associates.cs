/*
 * Finds the next version label for an associated session: it loads a session's associates of one
 * type, reads each one's named version item, and returns one above the highest, padded to three
 * digits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using System.Data;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain;

namespace PRIDETIX.OCS.Atlas.Recording.SqlRace.Domain.Session
{
    public class Associates
    {
        /// <summary>
        /// Calculate the next version of an associated session <see cref="GetNextAssociateSessionVersion"/>.
        /// </summary>
        public static string GetNextAssociateSessionVersion(Guid key, string connectionString, string sessionType, string versionName)
        {
            int version = 0;

            IEnumerable<SessionSummary> associates = SessionManager.CreateSessionManager().LoadAssociatesForSession((SessionKey)key, connectionString)
                .Where(associate => associate.SessionType == sessionType);

            foreach (var associate in associates)
            {
                string assocVersion = null;
                // If several items share the name, the last one read wins.
                foreach (var item in associate.Items)
                {
                    if (item.Name == versionName)
                    {
                        assocVersion = item.Value as string;
                    }
                }
                // Associates lacking the item are skipped, and non-numeric text makes
                // Convert.ToInt32 throw.
                if ((assocVersion != null) && (Convert.ToInt32(assocVersion) > version))
                {
                    version = Convert.ToInt32(assocVersion);
                }
            }
            version++;

            // Example: a highest version of 7 gives "008", no matching associates give "001", and
            // 1234 gives "1235" because PadLeft only pads and never truncates.
            return version.ToString().PadLeft(3,'0');

        }
    }
}
