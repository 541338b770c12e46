/*
 * Session stop marker with sequence number 0 and empty content.
 */
using System;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Contracts
{
    public class StoppingSessionRecord : QuadRecord
    {
        public StoppingSessionRecord(Guid sessionKey) : base(sessionKey, 0, new byte[0])
        {
        }
    }
}
