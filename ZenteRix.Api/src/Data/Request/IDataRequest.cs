using System;

namespace ZenteRix.Api.Data.Request
{
    /// <summary>
    /// A data request as its result names it.
    /// </summary>
    public interface IDataRequest
    {
        /// <summary>
        /// The identity of the request (as a parameter controller's refresh returned it).
        /// </summary>
        Guid DataRequestId { get; }

        /// <summary>
        /// The session time range the request reads.
        /// </summary>
        IDataRange DataRange { get; }
    }
}
