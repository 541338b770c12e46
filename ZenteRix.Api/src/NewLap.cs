using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api
{
    /// <summary>
    /// Sent when a lap is added to a loaded composite session.
    /// </summary>
    public sealed class NewLap : SignalBase<INewLapData>
    {
        public NewLap(INewLapData data)
            : base(data)
        {
        }
    }
}
