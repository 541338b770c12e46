/*
 * What text histogram bar labels show; None, zero, is the default.
 */
namespace ZenteRix.Plugins.HistogramDisplay.Enums
{
    internal enum LabelFormat
    {
        None = 0,
        Value,
        Percentage,
        All
    }
}
