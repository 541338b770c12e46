namespace ZenteRix.Api.Data
{
    /// <summary>
    /// A span of session time (ns); an end is missing while the span is open.
    /// </summary>
    public interface IInterval
    {
        long? StartTimestamp { get; }

        long? EndTimestamp { get; }
    }
}
