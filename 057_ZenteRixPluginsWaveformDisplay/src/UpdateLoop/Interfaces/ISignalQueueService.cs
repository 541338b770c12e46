/*
 * Queues update-loop signals for a context, either by instance or by new()-constructible type.
 * Update takes the context and the elapsed time.
 */
using System;

namespace ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Interfaces
{
    internal interface ISignalQueueService<TContext>
    {
        void Enqueue<TSignal>() where TSignal : ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Interfaces.IUpdateLoopSignal<TContext>, new();
        void Enqueue(IUpdateLoopSignal<TContext> signal);

        void Update(TContext context, TimeSpan elapsedTime);
    }
}
