/*
 * Converts one message type to and from packed chunk data and reports each message's time span.
 */
using SELNEVO.RTA.Model.Data;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.RTA.Cache
{
    internal interface ICacheDataAdapter<T>
    {
        IList<T> UnpackData(ChunkData chunkData);

        ChunkData PackData(IList<T> data);

        long DataStartTime(T data);

        long DataEndTime(T data);
    }
}
