using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// The data values answering a PdaRequestMessage: values, statuses and times, of which the
    /// first SampleCount entries are used.
    /// </summary>
    internal class PdaRequestMessageResponse : MessageBase
    {
        public PdaRequestMessageResponse(SessionKey sessionKey, int sampleCount, double[] sampleData, DataStatusType[] sampleStatus, long[] sampleTime)
            : base(MessageEntityType.PdaRequestMessageResponse, sessionKey)
        {
            SampleCount = sampleCount;
            SampleData = sampleData;
            SampleStatus = sampleStatus;
            SampleTime = sampleTime;
        }

        public int SampleCount { get; }

        public double[] SampleData { get; }

        public DataStatusType[] SampleStatus { get; }

        public long[] SampleTime { get; }
    }
}
