namespace ZenteRix.Api.Core.Signals
{
    /// <summary>
    /// A signal that carries data.
    /// </summary>
    public abstract class SignalBase<TData> : SignalBase, ISignal<TData>
    {
        protected SignalBase(TData data)
        {
            Data = data;
        }

        public TData Data { get; }
    }
}
