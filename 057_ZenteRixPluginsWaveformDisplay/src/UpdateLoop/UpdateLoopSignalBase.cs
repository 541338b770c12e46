/*
 * Base for update-loop signals. The signal ID is the GUID of the concrete TSignal type, so every
 * instance of one signal type shares the same ID.
 */
using System;

using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Interfaces;

namespace ZenteRix.Plugins.WaveformDisplay.UpdateLoop
{
    /// <inheritdoc cref="IUpdateLoopSignal{TContext}" />
    internal abstract class UpdateLoopSignalBase<TSignal, TContext> : IUpdateLoopSignal<TContext>, ISignal
        where TSignal : IUpdateLoopSignal<TContext>
    {
        public Guid SignalId => StaticSignalId;
        public static Guid StaticSignalId => typeof(TSignal).GUID;

        /// <inheritdoc/>
        public virtual bool Execute(TContext context)
        {
            // Returning false by default leaves a signal that doesn't override Execute to the
            // queue service's callback.
            return false;
        }
    }
}
