/*
 * Hosts the map control for one display and serves as the view its view model drives. Attaching a
 * BingMapDisplayViewModel through DataContext registers this control as that model's view and asks
 * the model to refresh. Map panning and zooming are copied back into the model, while the model
 * pushes centre, zoom, pin location and pin colour through the public methods. Most of those
 * methods apply their UI changes synchronously on the application dispatcher, so they can be
 * called from other threads. A single pushpin, created hidden, marks the current location
 * throughout.
 */
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ZenteRix.Api.Core;
using ZenteRix.Plugins.BingMapDisplay.Interfaces;
using ZenteRix.Plugins.BingMapDisplay.ViewModel;
using Microsoft.Maps.MapControl.WPF;

namespace ZenteRix.Plugins.BingMapDisplay.View
{
    /// <summary>
    /// Map display interaction logic
    /// </summary>
    public partial class BingMapDisplayView : UserControl, IBingMapDisplayView
    {
        private BingMapDisplayViewModel viewModel;

        private readonly Pushpin pinCurrentLocation;

        public string Title { get; set; }

        public BingMapDisplayView()
        {
            this.InitializeComponent();

            // Assigns the logged-on user's network credentials to the process-wide default proxy,
            // which affects every WebRequest in the process, not only map traffic.
            WebRequest.DefaultWebProxy.Credentials = CredentialCache.DefaultNetworkCredentials;

            this.DataContextChanged += this.HandleViewDataContextChanged;

            // The pin is added to the map only once; afterwards only its location, visibility and
            // colour change, and it stays hidden until a location is set.
            this.pinCurrentLocation = new Pushpin
            {
                Visibility = Visibility.Hidden
            };
            this.BingMapElement.Children.Add(this.pinCurrentLocation);
        }

        /// <summary>
        /// Keeps the view model's centre and zoom in step with the map after it is moved; events
        /// that arrive before a view model is attached are ignored.
        /// </summary>
        private void HandleBingMapElementTargetViewChanged(object sender, MapEventArgs e)
        {
            if (this.viewModel == null)
            {
                return;
            }

            this.viewModel.MapCenterLatitude = this.BingMapElement.Center.Latitude;
            this.viewModel.MapCenterLongitude = this.BingMapElement.Center.Longitude;

            this.viewModel.MapZoomLevel = this.BingMapElement.ZoomLevel;
        }

        private void HandleViewDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a BingMapDisplayViewModel is taken; any other new DataContext, including null,
            // leaves the previously attached view model and its View link in place.
            if (e.NewValue is BingMapDisplayViewModel)
            {
                this.viewModel = e.NewValue as BingMapDisplayViewModel;

                if (this.viewModel != null)
                {
                    this.viewModel.View = this;
                    this.viewModel.RefreshDisplayData();
                }
            }
        }

        /// <summary>
        /// Clear display
        /// </summary>
        public void ClearDisplay()
        {
            Application.Current.Dispatcher.Invoke(
                delegate
                {
                    this.pinCurrentLocation.Visibility = Visibility.Hidden;
                });
        }

        /// <summary>
        /// Zoom to the current location in view
        /// </summary>
        public void GotoCurrentLocation()
        {
            if (this.pinCurrentLocation.Location == null)
            {
                return;
            }

            // A coordinate of exactly zero on either axis skips recentering, e.g. latitude 0.0
            // with longitude 12.5 leaves the map where it is. Unlike the other public methods,
            // this one sets the map centre directly, without going through the dispatcher.
            if (this.pinCurrentLocation.Location.Latitude != 0.0 && this.pinCurrentLocation.Location.Longitude != 0.0)
            {
                this.BingMapElement.Center = this.pinCurrentLocation.Location;
            }
        }

        /// <summary>
        /// Set current location and visibility
        /// </summary>
        /// <param name="currentLocation">Current location</param>
        public void SetCurrentLocation(Location currentLocation)
        {
            Application.Current.Dispatcher.Invoke(
                delegate
                {
                    this.pinCurrentLocation.Location = currentLocation;
                    this.pinCurrentLocation.Visibility = Visibility.Visible;
                });
        }

        /// <summary>
        /// Set center location and zoom level of the map
        /// </summary>
        /// <param name="latitude">Latitude</param>
        /// <param name="longitude">Longitude</param>
        /// <param name="zoomLevel">Zoom level</param>
        /// <param name="showLocationIcon">True to show location icon, false to hide</param>
        public void SetCenterLocationAndZoomLevel(double latitude, double longitude, double zoomLevel, bool showLocationIcon)
        {
            Application.Current.Dispatcher.Invoke(
                delegate
                {
                    this.BingMapElement.Center = new Location(
                        latitude,
                        longitude);

                    this.BingMapElement.ZoomLevel = zoomLevel;

                    if (!showLocationIcon)
                    {
                        this.pinCurrentLocation.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        // Places the pin at the map's new centre, replacing any location set
                        // earlier by SetCurrentLocation.
                        this.pinCurrentLocation.Location = this.BingMapElement.Center;
                        this.pinCurrentLocation.Visibility = Visibility.Visible;
                    }
                });
        }

        public void SetCurrentLocationPinColour(AtlasColor newColour)
        {
            Application.Current.Dispatcher.Invoke(
                delegate
                {
                    this.pinCurrentLocation.Background = new System.Windows.Media.SolidColorBrush(newColour.ToMediaColor());
                });
        }
    }
}
