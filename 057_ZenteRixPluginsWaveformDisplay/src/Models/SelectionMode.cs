/*
 * Selection modes: a single item, multiple items or a region.
 */
namespace ZenteRix.Plugins.WaveformDisplay.Models
{
    internal enum SelectionMode
    {
        Single,
        Multiple,
        Region
    }
}
