namespace PRIDETIX.SqlRace.Domain.Infrastructure.Mappers
{
    internal interface IMapperBuilder
    {
        /// <summary>
        /// Parameter that is used when a request does not name a distance parameter.
        /// </summary>
        string DefaultDistanceParameter { get; set; }

        /// <summary>
        /// Retrieves the Mapper named to be ready to map (between distance as reported in the database)
        /// to the timestamps of the data
        /// </summary>
        /// <param name="name">Mapper name</param>
        /// <param name="session">Session looked up within</param>
        /// <returns>Mapper instance or null if none can be found</returns>
        IMapper GetMapper(string name, Session session);
    }
}
