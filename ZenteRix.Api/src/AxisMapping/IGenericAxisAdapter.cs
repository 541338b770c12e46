namespace ZenteRix.Api.AxisMapping
{
    /// <summary>
    /// The axis of an x-axis mapping, as the displays zoom over it.
    /// </summary>
    public interface IGenericAxisAdapter
    {
        /// <summary>
        /// The narrowest range (in the axis' units) a display may zoom to.
        /// </summary>
        double GetMinRangeAllowed();

        /// <summary>
        /// The axis value at the time in the set's primary composite session, less the value at the start of its lap.
        /// </summary>
        double GetValueIntoLapOf(long timestamp);
    }
}
