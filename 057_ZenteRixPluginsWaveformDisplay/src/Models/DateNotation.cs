/*
 * Chooses whether dates show as a day number or a date.
 */
namespace ZenteRix.Plugins.WaveformDisplay.Models
{
    internal enum DateNotation
    {
        DayNumber,

        Date
    }
}
