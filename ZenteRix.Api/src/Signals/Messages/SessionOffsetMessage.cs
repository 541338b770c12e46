using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Signals.Messages
{
    /// <summary>
    /// The compare offset to give a composite session of a set.
    /// </summary>
    public sealed class SessionOffsetMessage
    {
        /// <summary>
        /// Names both the set and the composite session within it, because the offset applies to
        /// that one composite session only.
        /// </summary>
        public SessionOffsetMessage(ICompositeSessionContainerController compositeSessionContainerController, ICompositeSessionController compositeSessionController, double offset)
        {
            CompositeSessionContainerController = compositeSessionContainerController;
            CompositeSessionController = compositeSessionController;
            Offset = offset;
        }

        public ICompositeSessionContainerController CompositeSessionContainerController { get; }

        public ICompositeSessionController CompositeSessionController { get; }

        public double Offset { get; }
    }
}
