using System.Data;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    /// <summary>
    /// Configuration set data access for server databases from schema 1.53, where a set may name the
    /// fast configuration it was built from.
    /// </summary>
    internal class SqlServerConfigurationSetDalV2 : SqlServerConfigurationSetDal
    {
        public SqlServerConfigurationSetDalV2(ConnectionContextBase connectionContext)
            : base(connectionContext)
        {
        }

        public override bool SupportsFastConfiguration => true;

        public override void UpgradeWithFastConfiguration(int id, string hash)
        {
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                helper.AddParameter("pId", ParameterDirection.Input, DbType.Int32, id);
                helper.AddParameter("pHash", ParameterDirection.Input, DbType.String, hash);
                helper.ExecuteNonQuery("UPDATE [ConfigurationSet] SET [FastConfigurationHash] = @pHash WHERE [ConfigurationSetId] = @pId", CommandType.Text);
            }
        }
    }
}
