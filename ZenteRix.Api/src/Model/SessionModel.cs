using System;

namespace ZenteRix.Api.Model
{
    /// <summary>
    /// A session of a composite session that the workbook restores, held as named values.
    /// </summary>
    public sealed class SessionModel : ModelBase
    {
        /// <summary>
        /// The key of the session.
        /// </summary>
        public Guid Key { get; set; }

        /// <summary>
        /// The instance identifier of the session as loaded.
        /// </summary>
        public Guid InstanceIdentifier { get; set; }

        /// <summary>
        /// The SQL Race connection string of the store the session is loaded from (a session file's or a database's).
        /// </summary>
        public string ConnectionString { get; set; }
    }
}
