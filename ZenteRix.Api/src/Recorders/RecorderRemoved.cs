using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Recorders
{
    /// <summary>
    /// A recorder was removed.
    /// </summary>
    public sealed class RecorderRemoved : SignalBase
    {
        /// <summary>
        /// Carries the recorder that was removed, stored as given.
        /// </summary>
        public RecorderRemoved(IRecorder recorder)
        {
            Recorder = recorder;
        }

        public IRecorder Recorder { get; }
    }
}
