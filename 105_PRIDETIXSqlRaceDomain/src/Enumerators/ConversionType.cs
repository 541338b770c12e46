/*
 * Internal conversion kinds, matching the four conversion types the session serializer handles.
 */
namespace PRIDETIX.SqlRace.Domain.Enumerators
{
    internal enum ConversionType : int
    {
        Formula,
        Rational,
        Table,
        Text,
    }
}
