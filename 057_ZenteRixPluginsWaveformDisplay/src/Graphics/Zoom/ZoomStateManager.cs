/*
 * Keeps the zoom offset and zoom size for each display identity in concurrent dictionaries, so
 * they can be read back later by identity. A getter given a null, empty or unknown identity
 * returns the default: offset 0.0 or size 1.0.
 */
using System.Collections.Concurrent;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Zoom
{
    /// <summary>
    /// This exists to ensure that the zoom state for a graph can be carried over when that graph is closed then re-opened.
    /// </summary>
    internal class ZoomStateManager : IZoomStateManager
    {
        private readonly ConcurrentDictionary<string, double> zoomOffsets = new ConcurrentDictionary<string, double>();

        private readonly ConcurrentDictionary<string, double> zoomSizes = new ConcurrentDictionary<string, double>();
        private const double ZoomOffsetDefault = 0.0;
        private const double ZoomSizeDefault = 1.0;

        public double GetZoomOffset(string displayIdentity)
        {
            return string.IsNullOrEmpty(displayIdentity)
                ? ZoomOffsetDefault
                : zoomOffsets.ContainsKey(displayIdentity)
                    ? zoomOffsets[displayIdentity]
                    : ZoomOffsetDefault;
        }

        public void SetZoomOffset(string displayIdentity, double zoomOffset)
        {
            // Setting adds a new entry or overwrites an existing one. A null identity here makes
            // ConcurrentDictionary throw ArgumentNullException, unlike the getters, which fall
            // back to the defaults.
            zoomOffsets[displayIdentity] = zoomOffset;
        }

        public double GetZoomSize(string displayIdentity)
        {
            return string.IsNullOrEmpty(displayIdentity)
                ? ZoomSizeDefault
                : zoomSizes.ContainsKey(displayIdentity)
                    ? zoomSizes[displayIdentity]
                    : ZoomSizeDefault;
        }

        public void SetZoomSize(string displayIdentity, double zoomSize)
        {
            zoomSizes[displayIdentity] = zoomSize;
        }
    }
}
