/*
 * Converts a list of session details to an XML string and back, so the list can be held as a
 * single string setting.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SELNEVO.ATLAS.Recording;

namespace ZenteRix.Plugins.Recorders.SessionDetails
{
    internal static class SessionDetailHelper
    {
        /// <summary>
        /// Builds a SessionDetails root with one SessionDetail child per item, each holding Name,
        /// Value and IsFixedDetail. An empty list yields an empty root element.
        /// </summary>
        internal static string GetSessionDetailSettingString(IList<SessionDetail> sessionDetails)
        {
            return new XElement("SessionDetails",
                from i in sessionDetails
                select new XElement("SessionDetail",
                    new XElement("Name", i.DetailName),
                    new XElement("Value", i.DetailValue),
                    new XElement("IsFixedDetail", i.IsFixedDetail)
                    )
                ).ToString();
        }

        /// <summary>
        /// Reads SessionDetail elements at any depth. Each one must have Name, Value and
        /// IsFixedDetail children, and IsFixedDetail must parse as a bool, such as the "true"
        /// written by GetSessionDetailSettingString; otherwise the call throws.
        /// </summary>
        internal static IEnumerable<SessionDetail> GetSessionDetailsFromString(string sessionDetailSettingString)
        {
            XDocument document = XDocument.Parse(sessionDetailSettingString);
            List<SessionDetail> sessionDetails = new List<SessionDetail>();

            foreach (XElement detailElement in document.Descendants("SessionDetail"))
            {
                sessionDetails.Add(new SessionDetail(detailElement.Element("Name").Value, detailElement.Element("Value").Value, bool.Parse(detailElement.Element("IsFixedDetail").Value)));
            }

            return sessionDetails;
        }
    }
}
