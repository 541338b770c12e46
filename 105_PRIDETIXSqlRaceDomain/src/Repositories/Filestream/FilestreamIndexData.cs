/*
 * Read-only carrier that pairs a filestream's info with its raw index bytes and deltas index
 * bytes; the arrays are kept by reference as passed, so later changes by the caller show through.
 */
namespace PRIDETIX.SqlRace.Domain.Repositories.Filestream
{
    internal class FilestreamIndexData
    {
        private readonly FileStreamInfo fileStreamInfo;
        private readonly byte[] indexData;
        private readonly byte[] deltasIndex;

        public FilestreamIndexData(FileStreamInfo fileStreamInfo, byte[] indexData, byte[] deltasIndex)
        {
            this.fileStreamInfo = fileStreamInfo;
            this.indexData = indexData;
            this.deltasIndex = deltasIndex;
        }

        public byte[] DeltasIndex => deltasIndex;

        public byte[] IndexData => indexData;

        public FileStreamInfo FileStreamInfo => fileStreamInfo;
    }
}
