/*
 * Turns a collection of committed records into a ScrollRegion that points at the first record's
 * RecordRef and holds the record count. An empty collection gives a null reference and a count of
 * 0. The first record's RecordRef must already be assigned, or the region points nowhere.
 */
using SELNEVO.FFC.Protobuf;
using System.Collections.Generic;
using System.Linq;

namespace SELNEVO.FFC.ConfigSerializer
{
    internal static class SerExtensions
    {
        public static ScrollRegion AsScrollRegion<T>(this IReadOnlyCollection<T> records) where T:ICommittedRecord
        {
            ScrollRegion region = new ScrollRegion();
            var first = records.FirstOrDefault();
            region.RecordRef = first == null ? null : first.RecordRef;
            region.RecordCount = records.Count;
            return region;
        }
    }
}
