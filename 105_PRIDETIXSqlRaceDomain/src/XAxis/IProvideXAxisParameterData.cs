namespace PRIDETIX.SqlRace.Domain.XAxis
{
    /// <summary>
    /// IProvideXAxisParameterData
    /// </summary>
    public interface IProvideXAxisParameterData
    {
        /// <summary>
        /// Gets the X axis parameter identifer.
        /// </summary>
        /// <value>
        /// The X axis parameter identifer.
        /// </value>
        string XAxisParameterIdentifer { get; }

        /// <summary>
        /// Gets the samples.
        /// </summary>
        /// <param name="numberOfSamplesRequired">Number of samples required.</param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        XAxisSamples GetSamples(int numberOfSamplesRequired, long startTime, long endTime);
    }
}
