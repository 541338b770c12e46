/*
 * Extends the V2 session column ordinals with the positions of ServerIPAddress, ServerPort and
 * State. They are resolved once from the reader so row loops can index by number. Construction
 * throws IndexOutOfRangeException if any of these columns is missing.
 */
using System.Data;

namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
    internal class SessionOrdinalsV3 : SessionOrdinalsV2
    {
        private readonly int serverIpAddress;
        private readonly int serverPort;
        private readonly int state;
        
        public SessionOrdinalsV3(IDataRecord reader) : base(reader)
        {
            serverIpAddress = reader.GetOrdinal("ServerIPAddress");
            serverPort = reader.GetOrdinal("ServerPort");
            state = reader.GetOrdinal("State");
        }

        public int ServerIPAddress
        {
            get { return serverIpAddress; }
        }

        public int ServerPort
        {
            get { return serverPort; }
        }

        public int State
        {
            get { return state; }
        }
    }
}
