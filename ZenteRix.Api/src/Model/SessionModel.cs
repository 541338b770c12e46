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
    }
}
