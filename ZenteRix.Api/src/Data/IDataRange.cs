namespace ZenteRix.Api.Data
{
    /// <summary>
    /// A range of session time, in nanoseconds.
    /// </summary>
    public interface IDataRange
    {
        long Start { get; }

        long End { get; }

        /// <summary>
        /// End - Start.
        /// </summary>
        long Length { get; }
    }
}
