using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// A set was added.
    /// </summary>
    public sealed class CompositeSessionContainerAdded : SignalBase<CompositeSessionContainerAddedData>
    {
        /// <summary>
        /// Wraps the controller in a data object, whereas CompositeSessionContainerRemoved carries
        /// the controller directly.
        /// </summary>
        public CompositeSessionContainerAdded(ICompositeSessionContainerController compositeSessionContainerController)
            : base(new CompositeSessionContainerAddedData(compositeSessionContainerController))
        {
        }
    }
}
