/*
 * Five browsable parameter kinds, implicitly numbered 0 (Distance) to 4 (GpsLong).
 */
namespace ZenteRix.Plugins.CircuitDisplay.ViewModels
{
    enum BrowseParameterType
    {
        Distance,

        Speed,

        LatG,

        GpsLat,

        GpsLong
    }
}
