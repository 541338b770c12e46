/*
 * Time difference origin, either start of lap or cursor, with display descriptions.
 */
using System.ComponentModel;

namespace ZenteRix.Plugins.WaveformDisplay.Models.TimeDelta
{
    public enum TimeDiffStart
    {
        [Description("Start of lap")] StartOfLap,
        [Description("Cursor")] Cursor
    }
}
