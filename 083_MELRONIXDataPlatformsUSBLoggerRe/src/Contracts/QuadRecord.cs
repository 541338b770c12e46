/*
 * Read-only record that pairs a content byte array with a session Guid and a sequence number; the
 * array itself is stored as given.
 */
using System;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Contracts
{
    public class QuadRecord
    {
        public QuadRecord(Guid sessionKey, ulong sequenceNumber, byte[] content)
        {
            SessionKey = sessionKey;
            SequenceNumber = sequenceNumber;
            Content = content;
        }

        public Guid SessionKey { get; }

        public ulong SequenceNumber { get; }

        public byte[] Content { get; }
    }
}
