/*
 * Session start marker with sequence number 0 and empty content.
 */
using System;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Contracts
{
    public class StartingSessionRecord : QuadRecord
    {
        public StartingSessionRecord(Guid sessionKey) : base(sessionKey, 0, new byte[0])
        {
        }
    }
}
