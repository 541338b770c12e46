using System;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    ///   Arguments that are routed into the <see cref = "ISession.SessionIdentifierChanged" /> event.
    /// </summary>
    public class SessionIdentifierChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Created only inside this assembly, when a session's identifier changes.
        /// </summary>
        internal SessionIdentifierChangedEventArgs(string identifier, SessionKey sessionKey)
        {
            Identifier = identifier;
            SessionKey = sessionKey;
        }

        /// <summary>
        ///   Gets the changed session identifier.
        /// </summary>
        public string Identifier { get; private set; }

        /// <summary>
        ///   Gets the key of the session whose identifier has changed.
        /// </summary>
        public SessionKey SessionKey { get; private set; }

        /// <summary>
        ///   Returns a string representation of the arguments.
        /// </summary>
        public override string ToString()
        {
            // Shows the new identifier with the session key.
            return string.Format("Identifier: {0}, SessionKey: {1}", Identifier, SessionKey);
        }
    }
}
