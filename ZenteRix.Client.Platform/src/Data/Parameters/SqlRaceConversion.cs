using PRIDETIX.SqlRace.Domain;
using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Client.Platform.Data.Parameters
{
    /// <summary>
    /// <see cref="IConversion"/> over a SQL Race conversion.
    /// </summary>
    public sealed class SqlRaceConversion : IConversion
    {
        public SqlRaceConversion(ConversionBase conversion)
        {
            Conversion = conversion;
        }

        public ConversionBase Conversion { get; }

        /// <summary>
        /// Only SQL Race text conversions count; every other conversion kind gives false.
        /// </summary>
        public bool IsTextConversion => Conversion is TextConversion;
    }
}
