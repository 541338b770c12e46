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

        /// <summary>
        /// The number of values read over the range, evenly spaced from Start to End; 0 when not given.
        /// </summary>
        int SampleCount { get; }

        /// <summary>
        /// The step between those values: Length / (SampleCount - 1); 0 for fewer than two.
        /// </summary>
        long SampleInterval { get; }
    }
}
