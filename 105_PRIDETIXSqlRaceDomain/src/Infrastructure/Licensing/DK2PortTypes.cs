/*
 * Port kinds as ushort codes 1 to 4; no member has the value 0.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.Licensing
{
#pragma warning disable 1591
    internal enum DK2PortTypes : ushort
    {
        PORTTYPE_LPT = 1,
        PORTTYPE_NETWORK = 2,
        PORTTYPE_SPECIAL = 3,
        PORTTYPE_USB = 4,
    };
#pragma warning restore 1591
}
