using System;
using System.Collections.Generic;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    ///   Arguments that are routed into the <see cref = "ISession.SessionDetailChangedEvent" />.
    /// </summary>
    public class SessionDetailChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Created only inside this assembly; the detail is carried as a name and value pair of
        /// strings.
        /// </summary>
        internal SessionDetailChangedEventArgs(KeyValuePair<string, string> sessionDetailItem, SessionKey sessionKey)
        {
            SessionDetailItem = sessionDetailItem;
            SessionKey = sessionKey;
        }

        /// <summary>
        ///   Gets the changed session detail item.
        /// </summary>
        public KeyValuePair<string, string> SessionDetailItem { get; }

        /// <summary>
        ///   Gets the key of the session whose details have changed.
        /// </summary>
        public SessionKey SessionKey { get; }

        /// <summary>
        ///   Returns a string representation of the arguments.
        /// </summary>
        public override string ToString()
        {
            // Shows the detail name and value alongside the session key.
            return $"DetailName: {SessionDetailItem.Key}, DetailValue: {SessionDetailItem.Value}, SessionKey: {SessionKey}";
        }
    }
}
