using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Client.Platform.Sessions
{
    public sealed class ProgressSessionProcessingStatusUpdateFactory : IProgressSessionProcessingStatusUpdateFactory
    {
        private readonly ISignalBus signalBus;

        public ProgressSessionProcessingStatusUpdateFactory(ISignalBus signalBus)
        {
            this.signalBus = signalBus;
        }

        /// <summary>
        /// Each call returns a new reporter; all of them share the one signal bus.
        /// </summary>
        public IProgressSessionProcessingStatusUpdate Create()
        {
            return new ProgressSessionProcessingStatusUpdate(signalBus);
        }
    }
}
