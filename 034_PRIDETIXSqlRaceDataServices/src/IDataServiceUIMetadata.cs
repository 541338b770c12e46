/*
 * Declares a contract that exposes one read-only Name string property.
 */
namespace PRIDETIX.SqlRace.DataServices
{
    public interface IDataServiceUIMetadata
    {
        string Name { get; }
    }
}
