/*
 * Reserves sized border cells by side and position, and exposes the display size and the resulting
 * extents.
 */
namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface IBorderConfiguration
    {
        int DisplayHeight { get; }

        int DisplayWidth { get; }

        IBorderExtents Extents { get; }

        void RegisterCell(BorderSide side, int position, int size);
    }
}
