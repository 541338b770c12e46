using PRIDETIX.SqlRace.Domain.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Repositories.Maps
{
    /// <summary>
    /// Maps of laps in a local file, stored with the lap number as the additional selector.
    /// </summary>
    internal class SqliteLapMapDal : SqliteMapDalBase<LapMapBase>
    {
        public SqliteLapMapDal(ConnectionContextBase connectionContext)
            : base(connectionContext)
        {
        }

        protected override bool IsLapMap => true;

        /// <summary>
        /// The lap number is stored as the Map row's additional selector.
        /// </summary>
        protected override int SelectorOf(LapMapBase map) => map.LapNumber;

        protected override LapMapBase CreateMap(MapType type, int selector, string name, string description, string units, string format,
                                                string conversionXFunctionName, string conversionValueFunctionName, string conversionYFunctionName)
        {
            // The selector is narrowed back to short, the type of a lap number.
            return type == MapType.BiLinear
                ? new LapBilinearMap((short)selector, name, description, units, format, conversionXFunctionName, conversionValueFunctionName, conversionYFunctionName)
                : new LapLinearMap((short)selector, name, description, units, format, conversionXFunctionName, conversionValueFunctionName);
        }
    }
}
