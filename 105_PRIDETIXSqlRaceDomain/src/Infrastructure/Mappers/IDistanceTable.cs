namespace PRIDETIX.SqlRace.Domain.Infrastructure.Mappers
{
    /// <summary>
    /// defining the interface for and the object building of, a table to subsample
    /// in time so that we can interrogate the mapper stores under OCS 2020 and simulate
    /// the mappings from distance to time and visa versa.
    /// </summary>
    internal interface IDistanceTable
    {
        /// <summary>
        /// Takes sampleCount pairs of distance and time; data and time line up by index.
        /// </summary>
        void AddData(int sampleCount, double[] data, long[] time);
    }
}
