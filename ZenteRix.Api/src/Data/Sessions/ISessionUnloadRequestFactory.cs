using SELNEVO.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Workflows;

namespace ZenteRix.Api.Data.Sessions
{
    public interface ISessionUnloadRequestFactory
    {
        /// <summary>
        /// The session instance identifier is optional and falls back to its type's default value;
        /// the other four arguments are required.
        /// </summary>
        ISessionUnloadRequest Create(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier,
            CompositeSessionContainerKey compositeSessionContainerKey, CompositeSessionIdentifier compositeSessionIdentifier,
            CompositeSessionKey compositeSessionKey, SessionIdentifier sessionInstanceIdentifier = default);
    }
}
