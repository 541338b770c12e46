/*
 * Extends the marker view model factory with a method that builds a fastest-lap marker from
 * optional start and end timestamps.
 */
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.F1Timeline.ViewModel
{
    public interface ILapMarkerViewModelFactory : IMarkerViewModelFactory
    {
        MarkerViewModel CreateFastestLapMarkerViewModel(ICompositeSessionController compositeSession, long? fastestMarkerStartTimestamp, long? fastestMarkerEndTimestamp);
    }
}
