namespace ZenteRixSessionApi
{
    /// <summary>
    /// The interface for a built parameter, which can be either a scalar parameter or a timeseries parameter
    /// </summary>
    public interface IBuiltParameter : IChannelBuilder
    {
        /// <summary>
        /// Add this parameter to the session
        /// </summary>
        /// <returns></returns>
        Parameter AddToSession();
    }
}
