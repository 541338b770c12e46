/*
 * Connection-level context that exposes a connection string and whether the connection is
 * read-only.
 */
using PRIDETIX.SqlRace.Domain.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.Interfaces
{
    internal interface IConnectionContext : IConnectionSpecific
    {
        string ConnectionString { get; }
        bool IsReadonly { get; }
    }
}
