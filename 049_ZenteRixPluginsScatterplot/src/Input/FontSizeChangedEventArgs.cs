/*
 * Event data holding a settable new font size; it does not derive from EventArgs.
 */
namespace ZenteRix.Plugins.Scatterplot.Input
{
    public class FontSizeChangedEventArgs
    {
        public double NewFontSize { get; set; }
    }
}
