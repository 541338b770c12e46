namespace PRIDETIX.SqlRace.Domain.Infrastructure.Mappers
{
    /// <summary>
    /// Makes the mappers that data can be requested through by name: "distance" maps time to the
    /// distance given by a distance parameter and back. Other names have no mapper.
    /// </summary>
    internal sealed class MapperBuilder : IMapperBuilder
    {
        public const string DistanceMapperName = "distance";

        private MapperBuilder()
        {
            DefaultDistanceParameter = string.Empty;
        }

        public static MapperBuilder Instance { get; } = new MapperBuilder();

        /// <summary>
        /// Identifier of the parameter that gives distance when a request names none; empty until set.
        /// </summary>
        public string DefaultDistanceParameter { get; set; }

        public IMapper GetMapper(string name, Session session)
        {
            return name == DistanceMapperName ? new DistanceMapper() : null;
        }
    }
}
