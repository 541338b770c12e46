namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    /// <summary>
    /// Parameter data access for local files from schema 1.49, which also stores each parameter's
    /// application name, byte order, bit shift, format override and units.
    /// </summary>
    internal class SqliteParameterDalV2 : SqliteParameterDal
    {
        public SqliteParameterDalV2(ConnectionContextBase connectionContext)
            : base(connectionContext)
        {
        }

        protected override bool HasDetailColumns => true;
    }
}
