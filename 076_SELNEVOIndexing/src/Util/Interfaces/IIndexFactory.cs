/*
 * Creates fresh IIndex instances; IndexHandler requests one per reload.
 */
using SELNEVO.Indexing.Interfaces;

namespace SELNEVO.Indexing.Util.Interfaces
{
    public interface IIndexFactory
    {
        IIndex CreateIndex();
    }
}
