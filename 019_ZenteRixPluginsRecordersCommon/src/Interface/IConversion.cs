/*
 * Conversion definition; the programmatic path reads Values for Rational, adds StringValues and
 * DefaultValue for Text, and Formula for Formula.
 */
namespace ZenteRix.Plugins.Recorders.Common.Interface
{
    using Configuration;

    public interface IConversion
    {
        ConversionType Type { get; set; }
        string Name { get; set; }
        double[] Values { get; set; }
        string[] StringValues { get; set; }
        string Formula { get; set; }
        string DefaultValue { get; set; }
    }
}
