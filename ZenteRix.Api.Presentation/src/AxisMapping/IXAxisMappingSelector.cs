using ZenteRix.Api.Core;

namespace ZenteRix.Api.Presentation.AxisMapping
{
    public interface IXAxisMappingSelector
    {
        /// <summary>
        /// Moves the display to the next x-axis mapping.
        /// </summary>
        void CycleXAxisMappingForDisplay(IScopeIdentity scopeIdentity);
    }
}
