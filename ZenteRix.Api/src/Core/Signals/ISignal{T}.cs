namespace ZenteRix.Api.Core.Signals
{
    /// <summary>
    /// A signal with a payload.
    /// </summary>
    public interface ISignal<out T> : ISignal
    {
        T Data { get; }
    }
}
