/*
 * Classifies marker view models by runtime type or MarkerType: the three range-selector types,
 * separators, and custom markers whose type equals the CustomMarkerType resource.
 */
namespace ZenteRix.Plugins.F1Timeline.Helpers
{
    using ViewModel;
    using Properties;

    public static class MarkerViewModelExtensions
    {
        public static bool IsRangeSelector(this MarkerViewModel marker)
        {
            return marker is FastestLapMarkerViewModel || marker is AllLapsMarkerViewModel || marker is AllTimedLapsMarkerViewModel;
        }

        public static bool IsSeparator(this MarkerViewModel marker)
        {
            return marker is MarkerSeparatorViewModel;
        }

        public static bool IsCustomMarker(this MarkerViewModel marker)
        {
            return marker.MarkerType == Resources.CustomMarkerType;
        }
    }
}
