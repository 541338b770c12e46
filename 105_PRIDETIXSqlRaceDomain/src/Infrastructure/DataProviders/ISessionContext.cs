using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

/// <summary>
/// Context of session's connection and session id.
/// Avoids having too many parameters.
/// </summary>
internal interface ISessionContext : ISessionSpecific
{
    ConnectionContextBase ConnectionContext { get; }

    string ConnectionString { get; }

    /// <summary>
    /// Key that tells session contexts apart, for example in caches.
    /// </summary>
    string GetContextKey();

    bool IsReadonly { get; }

    /// <summary>
    /// The lowest version that can read this session.
    /// </summary>
    string MinimumVersionToRead { get; }

    /// <summary>
    /// Session's Id in database.
    /// </summary>
    int SessionId { get; }

    SessionKey SessionKey { get; }
}
