using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// The set that was added.
    /// </summary>
    public sealed class CompositeSessionContainerAddedData
    {
        public CompositeSessionContainerAddedData(ICompositeSessionContainerController compositeSessionContainer)
        {
            // Stored as given, so handlers receive the same controller instance that was added.
            CompositeSessionContainer = compositeSessionContainer;
        }

        public ICompositeSessionContainerController CompositeSessionContainer { get; }
    }
}
