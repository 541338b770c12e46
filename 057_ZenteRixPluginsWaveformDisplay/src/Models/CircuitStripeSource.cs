/*
 * Picks the circuit stripe source: a sector, a segment or none.
 */
namespace ZenteRix.Plugins.WaveformDisplay.Models
{
    internal enum CircuitStripeSource
    {
        None,
        Sector,
        Segment
    }
}
