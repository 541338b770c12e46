using System.Collections.Generic;

namespace ZenteRix.Api.Model
{
    /// <summary>
    /// A set that the workbook restores when it opens, held as named values.
    /// </summary>
    public sealed class CompositeSessionContainerModel : ModelBase
    {
        /// <summary>
        /// The recorders mapped to the set's composite sessions.
        /// </summary>
        public List<RecorderMappingModel> RecorderMappings { get; set; } = new List<RecorderMappingModel>();

        /// <summary>
        /// The set's composite sessions as the workbook keeps them.
        /// </summary>
        public List<CompositeSessionModel> CompositeSessions { get; set; } = new List<CompositeSessionModel>();

        /// <summary>
        /// The set's number (0: the next free number).
        /// </summary>
        public int SetNumber { get; set; }
    }
}
