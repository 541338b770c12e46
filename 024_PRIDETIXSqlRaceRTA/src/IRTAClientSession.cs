using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIDETIX.SqlRace.Domain;

namespace PRIDETIX.SqlRace.RTA;

/// <summary>
/// A client session on a mounted RTA session: the SQL Race session plus requests that bring the
/// remote configuration, parameters and events into it.
/// </summary>
public interface IRTAClientSession : IClientSession
{
    /// <summary>
    /// Completes once the session's configurations are mounted.
    /// </summary>
    Task WaitForConfiguration();

    /// <summary>
    /// Loads the data of every parameter of the given applications.
    /// </summary>
    Task ResolveAppParametersAsync(ICollection<string> appNames, RTAChannelFilter filter = default, CancellationToken cancellationToken = default);

    /// <summary>
    /// Loads the data of the given parameters.
    /// </summary>
    Task ResolveParametersAsync(ICollection<string> parameterIdentifiers, RTAChannelFilter filter = default, CancellationToken cancellationToken = default);

    /// <summary>
    /// Loads the session's events.
    /// </summary>
    Task ResolveEventsAsync(RTAEventsFilter filter = default, CancellationToken cancellationToken = default);
}
