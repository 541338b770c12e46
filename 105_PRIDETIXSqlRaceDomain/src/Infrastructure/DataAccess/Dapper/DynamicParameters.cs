namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess.Dapper
{
    /// <summary>
    /// A bag of named query parameters, each with its type and direction; the Dapper package's
    /// parameter bag, which <see cref="SqlMapper"/> binds to the command.
    /// </summary>
    internal sealed class DynamicParameters : global::Dapper.DynamicParameters
    {
    }
}
