using System;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Connection information of a transient (in-memory) session store, written as
    /// "Transient:name": it has no database engine, so its data persistence is Transient.
    /// </summary>
    public class TransientConnectionInformation : ConnectionInformationBase
    {
        private readonly string connectionString;

        public TransientConnectionInformation(string connectionString)
        {
            this.connectionString = connectionString;
            DbEngine = DbEngine.None;
        }

        public override string ConnectionString
        {
            get { return connectionString; }
        }

        public override string RemoteIpAddress
        {
            // A transient store lives in this process, not behind a remote server.
            get { throw new NotSupportedException(); }
        }

        public override int PortNumber
        {
            get { throw new NotSupportedException(); }
        }

        public override string GetContextKey()
        {
            return string.Format("Transient {0}", ConnectionString);
        }
    }
}
