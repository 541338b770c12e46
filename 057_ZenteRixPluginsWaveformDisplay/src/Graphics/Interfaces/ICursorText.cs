using ZenteRix.Graphics.Api.Interfaces;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface ICursorText : IGraphicsItem
    {
        /// <summary>
        /// Lower bound on the number of decimal places shown in cursor text.
        /// </summary>
        short CursorMinimumPrecision { set; get; }

        /// <summary>
        /// Zero index based (0..X) so 0 decimal place = 0, 1 decimal place = 1, 2 decimal places =2 etc
        /// </summary>
        short CursorPrecision { get; }

        void SetCursorText(string text);
    }
}
