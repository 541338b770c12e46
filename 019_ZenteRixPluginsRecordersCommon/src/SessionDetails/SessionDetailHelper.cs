/*
 * Converts a list of session details to and from XML text. The root is SessionDetails, with one
 * SessionDetail element per item, and each item has Name, Value and IsFixedDetail children.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZenteRix.Plugins.Recorders.Common.SessionDetails
{
    public static class SessionDetailHelper
    {
        public static string ConvertSessionDetailsToXmlString(IList<SessionDetail> sessionDetails)
        {
            XElement rootElement = new XElement(SessionDetailsElement, 
                from sessionDetail in sessionDetails
                select new XElement(IndividualSessionDetailElement,
                    new XElement(SessionDetailName, sessionDetail.SessionDetailName),
                    new XElement(SessionDetailValue, sessionDetail.SessionDetailValue),
                    new XElement(SessionDetailFixed, sessionDetail.IsFixedDetail)));

            return rootElement.ToString();
        }

        public static IList<SessionDetail> ConvertXmlStringToSessionDetails(string sessionDetailString)
        {
            try
            {
                // Descendants finds SessionDetail elements at any depth, and a missing child gives
                // false or an empty string. IsModified is set last so that it overrides the true
                // that the name and value setters can set.
                var result = from sessionDetail in XDocument.Parse(sessionDetailString).Descendants(IndividualSessionDetailElement)
                             select new SessionDetail
                             {
                                 IsFixedDetail = bool.Parse(sessionDetail.Element(SessionDetailFixed)?.Value ?? "false"),
                                 SessionDetailName = sessionDetail.Element(SessionDetailName)?.Value ?? string.Empty,
                                 SessionDetailValue = sessionDetail.Element(SessionDetailValue)?.Value ?? string.Empty,
                                 IsModified = false
                             };
                return result.ToList();
            }
            catch (XmlException)
            {
                return SessionDetailsConstants.DefaultSessionDetails;
            }
        }

        private const string SessionDetailsElement = "SessionDetails";
        private const string IndividualSessionDetailElement = "SessionDetail";
        private const string SessionDetailName = "Name";
        private const string SessionDetailValue = "Value";
        private const string SessionDetailFixed = "IsFixedDetail";
    }
}
