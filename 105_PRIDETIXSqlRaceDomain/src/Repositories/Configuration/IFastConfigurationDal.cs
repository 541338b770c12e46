/*
 * Declares storing fast configuration bytes under a hash with FastConfigFlags through an
 * IDataHelper, and reading them back by hash.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using SELNEVO.Core;
using SELNEVO.Configuration;
using SELNEVO.FFC.Configuration.Format;

namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    internal interface IFastConfigurationDal
    {
        void AddFastConfiguration(string hash, FastConfigFlags flags, byte[] data, IDataHelper dataHelper);
        byte[] GetFastConfiguration(string hash);
    }
}
