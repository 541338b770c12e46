/*
 * A do-nothing cache reached through one shared instance: every lookup misses with a null stream
 * and every store completes at once with false.
 */
using System.IO;
using System.Threading.Tasks;

namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration.Cache
{
    internal sealed class NullFastConfigurationFileCache : IFastConfigurationFileCache
    {
        public static readonly IFastConfigurationFileCache Instance = new NullFastConfigurationFileCache();

        /// <summary>
        /// The private constructor leaves Instance as the only object of this type.
        /// </summary>
        private NullFastConfigurationFileCache()
        {
        }

        public bool TryGetResourceStream(string hash, out Stream stream)
        {
            stream = null;
            return false;
        }

        public Task<bool> PutResourceData(string hash, byte[] data)
        {
            return Task.FromResult(false);
        }
    }
}
