/*
 * Four conversion kinds valued 0 to 3; inserting a member shifts later values.
 */
namespace PRIDETIX.SqlRace.Enumerators;

public enum ConversionType
{
    Formula,
    Rational,
    Table,
    Text
}
