/*
 * Extends the marker item contract for laps with a flag for the fastest lap.
 */
namespace ZenteRix.Plugins.GoTo.ViewModels.MarkerItems
{
    internal interface IGotoLapMarkerItemViewModel : IGoToMarkerItemViewModel
    {
        #region Public Properties

        bool IsFastestLap { get; }

        #endregion Public Properties
    }
}
