using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.RTA
{
    public interface IRTADataRequests
    {
        /// <summary>
        /// Returns once the session configuration is available, before any parameter resolution.
        /// </summary>
        Task WaitForConfiguration();

        /// <summary>
        /// Resolve a collection of App level Parameters into available channels
        /// </summary>
        /// <param name="appNames">The App level parameter full names (EG, "Gyros/Axes")</param>
        /// <param name="filter">Optional - the RTAChannelFilter - (EG, include channels with x time range info, in y data format)</param>
        /// <param name="cancellationToken">Optional - Cancellation token to stop requesting data for all sessions</param>
        Task ResolveAppParametersAsync(ICollection<string> appNames, RTAChannelFilter filter = default, CancellationToken cancellationToken = default);

        /// <summary>
        /// Resolve a collection of Parameter into available channels
        /// </summary>
        /// <param name="parameterIdentifiers">The parameter identifiers (EG, "Gyros/Axes/gotX")</param>
        /// <param name="filter">Optional - the RTAChannelFilter - (EG, include channels with x time range info, in y data format)</param>
        /// <param name="cancellationToken">Optional - Cancellation token to stop requesting data for all sessions</param>
        Task ResolveParametersAsync(ICollection<string> parameterIdentifiers, RTAChannelFilter filter = default, CancellationToken cancellationToken = default);

        /// <summary>
        /// Resolve a collection of events
        /// </summary>
        /// <param name="filter">Optional - the RTAEventsFilter - (EG, include events with x capture state, in y format)</param>
        /// <param name="cancellationToken">Optional - Cancellation token to stop requesting data for all sessions</param>
        Task ResolveEventsAsync(RTAEventsFilter filter = default, CancellationToken cancellationToken = default);
    }
}
