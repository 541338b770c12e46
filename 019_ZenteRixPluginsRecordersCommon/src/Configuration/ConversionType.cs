/*
 * Conversion kinds; file configurations accept only Rational, programmatic ones all three.
 */
namespace ZenteRix.Plugins.Recorders.Common.Configuration
{
    public enum ConversionType
    {
        Rational,
        Text,
        Formula
    }
}
