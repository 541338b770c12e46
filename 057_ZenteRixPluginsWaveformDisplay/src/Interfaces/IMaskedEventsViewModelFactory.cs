/*
 * Creates masked events view models and returns them through their interface.
 */
namespace ZenteRix.Plugins.WaveformDisplay.Interfaces
{
    internal interface IMaskedEventsViewModelFactory
    {
        IMaskedEventsViewModel Create();
    }
}
