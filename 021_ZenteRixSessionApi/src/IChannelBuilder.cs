namespace ZenteRixSessionApi
{
    /// <summary>
    /// The interface contains methods for building of a new timeseries parameter based on channels
    /// </summary>
    public interface IChannelBuilder
    {
        /// <summary>
        /// Creates a timeseries parameter based on a periodic channel with given frequency. <br></br>
        /// A new periodic channel is allocated for this parameter. By default the data type
        /// of the channel is <see cref="DataType.FloatingPoint32Bit"/>
        /// </summary>
        /// <param name="frequency">Periodic frequency of the parameter</param>
        /// <param name="dataType">Data type of the parameter</param>
        /// <returns>An <see cref="IBuiltParameter"/> that is ready to add to the session</returns>
        IBuiltParameter OnPeriodicChannel(Frequency frequency, DataType dataType = DataType.FloatingPoint32Bit);

        /// <summary>
        /// Creates a timeseries parameter based on a given channel<br></br>
        /// At least one time series parameter should be created for every channel
        /// in the session.
        /// </summary>
        /// <param name="channel">Channel</param>
        /// <returns>An <see cref="IBuiltParameter"/> that is ready to add to the session</returns>
        IBuiltParameter OnChannel(Channel channel);
    }
}
