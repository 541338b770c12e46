using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Data.Workflows;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// The result of a load request (<see cref="SessionLoaded"/>, <see cref="SessionLoadError"/>).
    /// </summary>
    public sealed class SessionLoadedData : ISessionLoadResult
    {
        /// <summary>
        /// The request is kept with its result so that a handler can match the outcome to what was
        /// asked, for both success and error signals.
        /// </summary>
        public SessionLoadedData(ICompositeSessionContainerController compositeSessionContainerController,
            ICompositeSessionController compositeSessionController, ISessionLoadRequest request)
        {
            CompositeSessionContainerController = compositeSessionContainerController;
            CompositeSessionController = compositeSessionController;
            Request = request;
        }

        public ICompositeSessionContainerController CompositeSessionContainerController { get; }

        public ICompositeSessionController CompositeSessionController { get; }

        public ISessionLoadRequest Request { get; }
    }
}
