/*
 * Declares a cache of configuration resources keyed by hash. A resource is read back as a stream,
 * or written asynchronously from a byte array.
 */
using System.IO;
using System.Threading.Tasks;

namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration.Cache
{
    internal interface IFastConfigurationFileCache
    {
        bool TryGetResourceStream(string hash, out Stream stream);
        Task<bool> PutResourceData(string hash, byte[] data);
    }
}
