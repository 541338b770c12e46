using System.Data;
namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    /// <summary>
    /// Parameter data access for server databases from schema 1.49, which also stores each parameter's
    /// application name, byte order, bit shift, format override and units.
    /// </summary>
    internal class SqlServerParameterDalV3 : SqlServerParameterDal
    {
        public SqlServerParameterDalV3(ConnectionContextBase connectionContext)
            : base(connectionContext)
        {
        }

        protected override bool HasDetailColumns => true;
    }
}
