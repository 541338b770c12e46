/*
 * Declares an index that can be loaded, saved, built and queried by key.
 */
namespace SELNEVO.Indexing.Interfaces
{
    public interface IIndex
    {
        void Read();
        void Write();
        void Build();

        string[] Lookup(string key);
    }
}
