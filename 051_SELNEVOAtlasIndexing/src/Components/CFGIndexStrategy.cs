/*
 * Maps C:\x\pump.cfg to pump; any other extension, including upper-case .CFG, gives null.
 */
using System.IO;
using SELNEVO.Indexing.Components.Interfaces;

namespace SELNEVO.Atlas.Indexing.Components
{
    public class CFGIndexStrategy : IIndexStrategy
    {
        public string GetIndexId(string path)
        {
            return Path.GetExtension(path) != ".cfg" ? null : Path.GetFileNameWithoutExtension(path);
        }
    }
}
