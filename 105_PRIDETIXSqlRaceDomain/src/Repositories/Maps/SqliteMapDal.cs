using PRIDETIX.SqlRace.Domain.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Repositories.Maps
{
    /// <summary>
    /// Maps of whole sessions in a local file.
    /// </summary>
    internal class SqliteMapDal : SqliteMapDalBase<MapBase>
    {
        public SqliteMapDal(ConnectionContextBase connectionContext)
            : base(connectionContext)
        {
        }

        protected override bool IsLapMap => false;

        /// <summary>
        /// -1 marks a session map; with IsLapMap false, GetMaps keeps only rows whose selector is
        /// -1.
        /// </summary>
        protected override int SelectorOf(MapBase map) => -1;

        protected override MapBase CreateMap(MapType type, int selector, string name, string description, string units, string format,
                                             string conversionXFunctionName, string conversionValueFunctionName, string conversionYFunctionName)
        {
            // The selector is not used for a session map.
            return type == MapType.BiLinear
                ? new BilinearMap(name, description, units, format, conversionXFunctionName, conversionValueFunctionName, conversionYFunctionName)
                : new LinearMap(name, description, units, format, conversionXFunctionName, conversionValueFunctionName);
        }
    }
}
