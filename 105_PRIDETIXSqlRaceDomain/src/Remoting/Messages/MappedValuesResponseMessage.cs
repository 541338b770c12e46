using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// The answer to a MappedValuesRequestMessage: the mapped values for a timestamp request, or
    /// the mapped timestamps for a value request.
    /// </summary>
    internal class MappedValuesResponseMessage : MessageBase
    {
        public MappedValuesResponseMessage(SessionKey sessionKey, double[] values, long[] times)
            : base(MessageEntityType.MappedValuesResponseMessage, sessionKey)
        {
            Values = values;
            Times = times;
        }

        public double[] Values { get; }

        public long[] Times { get; }
    }
}
