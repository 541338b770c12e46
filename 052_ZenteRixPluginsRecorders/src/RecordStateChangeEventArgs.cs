using System;
using ZenteRix.Api.Recorders;

namespace ZenteRix.Plugins.Recorders
{
    /// <summary>
    /// Extended State Changed Event Args for Recorders.  
    /// </summary>
    internal sealed class RecordStateChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Initialises a new <see cref="RecordStateChangeEventArgs"/> instance.
        /// </summary>
        /// <param name="state">The new state.</param>
        public RecordStateChangeEventArgs(RecorderState state)
        {
            this.State = state;
        }

        /// <summary>
        /// Gets the new state.
        /// </summary>
        public RecorderState State { get; private set; }
    }
}
