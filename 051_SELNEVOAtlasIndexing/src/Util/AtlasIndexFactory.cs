/*
 * Holds a file path and root paths and passes the same pair to each AtlasIndex it creates, so
 * every created index uses one file.
 */
using SELNEVO.Indexing.Interfaces;
using SELNEVO.Indexing.Util.Interfaces;

namespace SELNEVO.Atlas.Indexing.Util
{
    public class AtlasIndexFactory : IIndexFactory
    {
        private readonly string path;
        private readonly string[] rootPaths; 

        public AtlasIndexFactory(string path, string[] rootPaths)
        {
            this.path = path;
            this.rootPaths = rootPaths;
        }

        public IIndex CreateIndex()
        {
            return new AtlasIndex(path, rootPaths);
        }
    }
}
