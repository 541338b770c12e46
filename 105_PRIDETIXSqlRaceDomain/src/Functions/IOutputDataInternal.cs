/*
 * Adds read-back of the written data as raw bytes and as a list of timestamps.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IOutputDataInternal : IOutputData
    {
        byte[] GetData();
        IReadOnlyList<long> GetTimestamps();
    }
}
