/*
 * Signal with no payload; its constructor sets nothing beyond SignalBase.
 */
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.F1Timeline.Signals
{
    public sealed class MoveToSessionEndSignal : SignalBase
    {
        public MoveToSessionEndSignal()
        {
        }
    }
}
