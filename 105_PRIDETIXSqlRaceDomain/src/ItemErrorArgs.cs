using System;
using System.Collections.Generic;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Raised when error data has been added to a session.
    /// </summary>
    public class ItemErrorArgs : EventArgs
    {
        public ItemErrorArgs(SessionKey sessionKey, IReadOnlyList<ErrorData> errors)
        {
            SessionKey = sessionKey;
            Errors = errors;
        }

        public SessionKey SessionKey { get; }

        public IReadOnlyList<ErrorData> Errors { get; }
    }
}
