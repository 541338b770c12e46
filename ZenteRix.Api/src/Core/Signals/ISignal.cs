namespace ZenteRix.Api.Core.Signals
{
    /// <summary>
    /// A message that is sent through the <see cref="ISignalBus"/>; the type of the signal selects the
    /// subscribers that receive it.
    /// </summary>
    public interface ISignal
    {
    }
}
