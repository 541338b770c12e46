using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// Asks the server to map timestamps to values, or values to timestamps, through a named
    /// mapper of a session. Only the array the request type needs is set.
    /// </summary>
    internal class MappedValuesRequestMessage : MessageBase
    {
        public MappedValuesRequestMessage(SessionKey sessionKey, string connectionString, string mapperName, MappingRequestType requestType, long[] times)
            : base(MessageEntityType.MappedValuesRequestMessage, sessionKey)
        {
            ConnectionString = connectionString;
            MapperName = mapperName;
            RequestType = requestType;
            Times = times;
        }

        public MappedValuesRequestMessage(SessionKey sessionKey, string connectionString, string mapperName, MappingRequestType requestType, double[] values)
            : base(MessageEntityType.MappedValuesRequestMessage, sessionKey)
        {
            ConnectionString = connectionString;
            MapperName = mapperName;
            RequestType = requestType;
            Values = values;
        }

        public string ConnectionString { get; }

        public string MapperName { get; }

        public MappingRequestType RequestType { get; }

        public long[] Times { get; }

        public double[] Values { get; }
    }
}
