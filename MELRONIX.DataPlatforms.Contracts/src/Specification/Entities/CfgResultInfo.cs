using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.Contracts.Specification.Entities
{
    /// <summary>
    /// A processed logging configuration: RowInfo gives, per PGV id and row id, the parameters a
    /// logged row holds in order; events are keyed by identifier, groups by identifier.
    /// </summary>
    public class CfgResultInfo
    {
        public CfgResultInfo(uint id,
            IReadOnlyDictionary<ushort, IReadOnlyDictionary<ushort, IReadOnlyList<ParameterCalcInfo>>> rowInfo,
            IReadOnlyDictionary<uint, EventDescriptionInfo> eventDescriptionInfo,
            IReadOnlyDictionary<string, GroupCalcInfo> groupCalcInfo)
        {
            Id = id;
            RowInfo = rowInfo;
            EventDescriptionInfo = eventDescriptionInfo;
            GroupCalcInfo = groupCalcInfo;
        }

        public uint Id { get; }

        public IReadOnlyDictionary<ushort, IReadOnlyDictionary<ushort, IReadOnlyList<ParameterCalcInfo>>> RowInfo { get; }

        public IReadOnlyDictionary<uint, EventDescriptionInfo> EventDescriptionInfo { get; }

        public IReadOnlyDictionary<string, GroupCalcInfo> GroupCalcInfo { get; }
    }
}
