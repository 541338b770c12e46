/*
 * Exposes the RecordRef of a record through a single read-only property.
 */
using SELNEVO.FFC.Protobuf;

namespace SELNEVO.FFC
{
    public interface ICommittedRecord
    {
        RecordRef RecordRef { get; }
    }
}
