/*
 * A signal that executes against a context and returns a bool.
 */
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Interfaces
{
    internal interface IUpdateLoopSignal<TContext> : ISignal
    {
        bool Execute(TContext context);
    }
}
