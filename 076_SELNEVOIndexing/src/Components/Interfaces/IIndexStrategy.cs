/*
 * Declares a mapping from a path string to an index id.
 */
namespace SELNEVO.Indexing.Components.Interfaces
{
    public interface IIndexStrategy
    {
        string GetIndexId(string path);
    }
}
