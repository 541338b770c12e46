using System;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using SELNEVO.FFC.Configuration.Format;

namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    /// <summary>
    /// Fast configuration access for schemas before 1.53, which have no FastConfiguration table.
    /// Callers check IConfigurationSetDal.SupportsFastConfiguration first, so reaching either
    /// method is a fault.
    /// </summary>
    internal class NullFastConfigurationDal : DataAccessBase, IFastConfigurationDal
    {
        public NullFastConfigurationDal(ConnectionContextBase connectionContext)
            : base(connectionContext.ConnectionString)
        {
        }

        public void AddFastConfiguration(string hash, FastConfigFlags flags, byte[] data, IDataHelper dataHelper)
        {
            throw new NotSupportedException("The database schema holds no fast configurations.");
        }

        public byte[] GetFastConfiguration(string hash)
        {
            throw new NotSupportedException("The database schema holds no fast configurations.");
        }
    }
}
