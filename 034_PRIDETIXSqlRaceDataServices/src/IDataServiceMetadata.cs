/*
 * Declares a contract exposing a single read-only Name string property.
 */
namespace PRIDETIX.SqlRace.DataServices
{
    public interface IDataServiceMetadata
    {
        string Name { get; }
    }
}
