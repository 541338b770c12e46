/*
 * Contract holding a settable integer data logging interval.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.ViewModels
{
    internal interface ISetDataLoggingIntervalViewModel
    {
        int Interval { get; set; }
    }
}
