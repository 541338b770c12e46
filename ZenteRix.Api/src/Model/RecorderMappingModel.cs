using System;
using ZenteRix.Api.Core;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Recorders;

namespace ZenteRix.Api.Model
{
    /// <summary>
    /// A recorder mapped to a composite session of a set, as the workbook keeps it.
    /// </summary>
    public sealed class RecorderMappingModel : ModelBase, IRecorderMappingInfo
    {
        public Guid InstanceIdentifier { get; set; } = Guid.NewGuid();

        public Guid RecorderId { get; set; }

        public RecorderMode Mode { get; set; }

        /// <summary>
        /// Where the recorder's session is loaded from (the line when the mapping monitors the recorder's line).
        /// </summary>
        public SessionLoadSource LoadedFrom { get; set; }

        public AtlasColor RecorderColor { get; set; }

        /// <summary>
        /// Whether the recorder's session becomes the set's primary session.
        /// </summary>
        public bool PromoteToPrimary { get; set; }

        public Guid CompositeSessionIdentifier { get; set; }

        /// <summary>
        /// The mapping's place among the set's mappings.
        /// </summary>
        public int Index { get; set; }
    }
}
