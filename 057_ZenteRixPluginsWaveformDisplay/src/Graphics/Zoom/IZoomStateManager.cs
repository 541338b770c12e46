/*
 * Gets and sets a zoom offset and a zoom size as doubles, each keyed by a display identity string.
 */
namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Zoom
{
    internal interface IZoomStateManager
    {
        double GetZoomOffset(string displayIdentity);
        void SetZoomOffset(string displayIdentity, double zoomOffset);

        double GetZoomSize(string displayIdentity);
        void SetZoomSize(string displayIdentity, double zoomSize);
    }
}
