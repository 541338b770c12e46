namespace ZenteRix.Api.Work
{
    /// <summary>
    /// The context a processor's handler runs in (handed to each handler and filter).
    /// </summary>
    public interface IProcessorContext
    {
    }
}
