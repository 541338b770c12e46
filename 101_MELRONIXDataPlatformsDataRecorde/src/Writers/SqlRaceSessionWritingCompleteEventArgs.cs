/*
 * Event data holding only a session key, set once in the constructor and read-only afterwards.
 */
using System;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Writers
{
    internal class SqlRaceSessionWritingCompleteEventArgs : EventArgs
    {
        public SqlRaceSessionWritingCompleteEventArgs(string sessionKey)
        {
            this.SessionKey = sessionKey;
        }

        public string SessionKey { get; }
    }
}
