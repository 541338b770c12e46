using ZenteRix.Api.Presentation.Displays;
using Microsoft.Maps.MapControl.WPF;

namespace ZenteRix.Plugins.BingMapDisplay.Interfaces
{
    /// <summary>
    /// Defines the set of behaviors that the various BingMapDisplay's views guarantee are available.
    /// </summary>
    internal interface IBingMapDisplayView : IDisplay
    {
        /// <summary>
        /// Clear the map display and the current location indicator.
        /// </summary>
        void ClearDisplay();

        /// <summary>
        /// Goto current location.
        /// </summary>
        void GotoCurrentLocation();

        /// <summary>
        /// Sets the current location.
        /// </summary>
        /// <param name="currentLocation">The current location.</param>
        void SetCurrentLocation(Location currentLocation);

        /// <summary>
        /// Updates the latitude and longitude coordinates and the zoom level.
        /// </summary>
        /// <param name="latitude">The latitude.</param>
        /// <param name="longitude">The longitude.</param>
        /// <param name="zoomLevel">The zoom level.</param>
        /// <param name="showLocationIcon">If the map should center itself on the current location.</param>
        void SetCenterLocationAndZoomLevel(double latitude, double longitude, double zoomLevel, bool showLocationIcon);

        /// <summary>
        /// Sets the current location pin colour.
        /// </summary>
        /// <param name="newColour">The new colour.</param>
        void SetCurrentLocationPinColour(Api.Core.AtlasColor newColour);
    }
}
