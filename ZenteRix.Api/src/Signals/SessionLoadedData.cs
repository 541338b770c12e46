using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Signals
{
    public sealed class SessionLoadedData
    {
        public SessionLoadedData(ICompositeSessionContainerController compositeSessionContainerController)
        {
            CompositeSessionContainerController = compositeSessionContainerController;
        }

        public ICompositeSessionContainerController CompositeSessionContainerController { get; }
    }
}
