using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Signals.Messages
{
    /// <summary>
    /// The compare mode to give the composite sessions of a set.
    /// </summary>
    public sealed class CompareModeMessage
    {
        public CompareModeMessage(ICompositeSessionContainerController compositeSessionContainerController, SessionCompareMode sessionCompareMode)
        {
            CompositeSessionContainerController = compositeSessionContainerController;
            SessionCompareMode = sessionCompareMode;
        }

        public ICompositeSessionContainerController CompositeSessionContainerController { get; }

        public SessionCompareMode SessionCompareMode { get; }
    }
}
