using System;

namespace ZenteRix.Api.Data.Panning
{
    /// <summary>
    /// The panner's state after it changed.
    /// </summary>
    public sealed class PannerStateChangedEventArgs : EventArgs
    {
        public PannerStateChangedEventArgs(PanningState state)
        {
            State = state;
        }

        public PanningState State { get; }
    }
}
