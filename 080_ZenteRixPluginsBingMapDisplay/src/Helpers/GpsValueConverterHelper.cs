namespace ZenteRix.Plugins.BingMapDisplay.Helpers
{
    using Microsoft.Maps.MapControl.WPF;

    /// <summary>
    /// A helper class for converting from various GPS data formats.
    /// </summary>
    public class GpsValueConverterHelper
    {
        /// <summary>
        /// Convert double to location
        /// </summary>
        internal static Location ConvertToLocation(double latitude, double longitude)
        {
            return new Location(latitude, longitude);
        }

        /// <summary>
        /// Convert F1MS GPS data format to Latitude and Longtitude
        /// </summary>
        /// <param name="latitude">For the latitude.</param>
        /// <param name="longitude">For the longitude.</param>
        internal static Location ConvertF1MSData(double latitude, double longitude)
        {
            // convert F1MS degree/minutes GPS data to a Lat/Long on the Map
            // FT 'yyyyDDmm.mmmmXCXyyyyDDmm.mmmm' where 'yyyyXDD' is the degree, 'mm.mmmm' is the minutes and 'X' is the direction '-' or '+'

            // convert latitude to double
            int latitudeDegrees = (int)(latitude / 10000000);
            // The divide by 10,000,000 leaves minutes/100 in the fraction; /0.6 turns that into a
            // fraction of a degree. Example: 513,207,440 gives 51.320744, so 51 degrees plus
            // 0.320744/0.6 ≈ 51.34574.
            double latitudeMinutes = ((latitude / 10000000) - latitudeDegrees) / 0.6; // The minutes right of the '.'
            // The (int) cast truncates toward zero, so negative values keep the same sign on the
            // degrees and the minutes.
            double latitudeDecimal = latitudeDegrees + latitudeMinutes;

            // convert longitude to double
            int longitudeDegrees = (int)(longitude / 10000000);
            double longitudeMinutes = ((longitude / 10000000) - longitudeDegrees) / 0.6; // The minutes right of the '.'
            double longitudeDecimal = longitudeDegrees + longitudeMinutes;

            return new Location(latitudeDecimal, longitudeDecimal);
        }

        public enum GpsDataFormat
        {
            DecimalDegrees = 0,
            F1MS = 1,
            Elbetia = 2
        }
    }
}
