/*
 * Maps C:\x\view.pgv to view; any other extension, including upper-case .PGV, gives null.
 */
using System.IO;
using SELNEVO.Indexing.Components.Interfaces;

namespace SELNEVO.Atlas.Indexing.Components
{
    public class PGVIndexStrategy : IIndexStrategy
    {
        public string GetIndexId(string path)
        {
            return Path.GetExtension(path) != ".pgv" ? null : Path.GetFileNameWithoutExtension(path);
        }
    }
}
