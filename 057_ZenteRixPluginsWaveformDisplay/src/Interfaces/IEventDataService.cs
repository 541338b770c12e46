/*
 * One call that requests event data for the timebase and updates the cache. It takes the composite
 * session container, whether generic x-axis mode is on, and whether drawing runs left to right.
 */
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.WaveformDisplay.Models.XAxis;

namespace ZenteRix.Plugins.WaveformDisplay.Interfaces
{
    internal interface IEventDataService
    {
        void RequestEventDataForTimebaseAndUpdateCache(
            ICompositeSessionContainerController compositeSessionContainerController,
            bool inGenericXAxisMode,
            bool isLeftToRight);
    }
}
