using System;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Raised when a function parameter is removed from the session it was added to.
    /// </summary>
    public class RemovedFromSessionEventArgs : EventArgs
    {
        public RemovedFromSessionEventArgs(SessionKey sessionKey, string parameterIdentifier)
        {
            SessionKey = sessionKey;
            ParameterIdentifier = parameterIdentifier;
        }

        public SessionKey SessionKey { get; }

        public string ParameterIdentifier { get; }
    }
}
