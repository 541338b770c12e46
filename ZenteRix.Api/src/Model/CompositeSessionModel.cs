using System;
using System.Collections.Generic;

namespace ZenteRix.Api.Model
{
    /// <summary>
    /// A composite session of a set that the workbook restores, held as named values.
    /// </summary>
    public sealed class CompositeSessionModel : ModelBase
    {
        /// <summary>
        /// The sessions of the composite session, the primary one first.
        /// </summary>
        public List<SessionModel> Sessions { get; } = new List<SessionModel>();

        /// <summary>
        /// The composite session's identifier (as its controller gives it).
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        /// The composite session's place in its set.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// The compare mode the composite session was put in (kept with the workbook).
        /// </summary>
        public Data.Sessions.SessionCompareMode SessionCompareMode { get; set; }

        /// <summary>
        /// The composite session's instance identifier (the set's recorder mappings name it), under which it opens again.
        /// </summary>
        public Guid InstanceIdentifier { get; set; }

        /// <summary>
        /// Whether the composite session was enabled (shown) in its set.
        /// </summary>
        public bool Enabled { get; set; } = true;
    }
}
