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

        /// <summary>
        /// A transient store of its own, under a new unique name.
        /// </summary>
        public static TransientConnectionInformation Create()
        {
            return new TransientConnectionInformation(Guid.NewGuid().ToString("N"));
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
