using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core;

namespace ZenteRix.Api.Presentation.AxisMapping
{
    public interface IXAxisMappingSelector
    {
        void RegisterDisplay(IScopeIdentity scopeIdentity, IXAxisMappingConsumer consumer);

        void UnregisterDisplay(IScopeIdentity scopeIdentity);

        /// <summary>
        /// Moves the display to the next x-axis mapping.
        /// </summary>
        void CycleXAxisMappingForDisplay(IScopeIdentity scopeIdentity);

        /// <summary>
        /// Moves the display to the next x-axis mapping and gives the other displays of the page the same one.
        /// </summary>
        void CycleXAxisMappingForPage(IScopeIdentity scopeIdentity, string pageIdentity);

        /// <summary>
        /// Moves the display to the next x-axis mapping and gives every other display the same one.
        /// </summary>
        void CycleXAxisMappingForWorkbook(IScopeIdentity scopeIdentity);
    }
}
