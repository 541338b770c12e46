namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    /// <summary>
    /// Parameter data access for server databases from schema 1.44 up to 1.49. It reads and
    /// writes the parameter columns of <see cref="SqlServerParameterDal"/>; the detail columns
    /// come with <see cref="SqlServerParameterDalV3"/>.
    /// </summary>
    internal class SqlServerParameterDalV2 : SqlServerParameterDal
    {
        public SqlServerParameterDalV2(ConnectionContextBase connectionContext)
            : base(connectionContext)
        {
        }
    }
}
