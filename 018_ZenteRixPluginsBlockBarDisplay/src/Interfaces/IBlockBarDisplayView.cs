using ZenteRix.Api.Presentation.Displays;

namespace ZenteRix.Plugins.BlockBarDisplay.Interfaces
{
    /// <summary>
    /// The block bar display's view as the host sees it.
    /// </summary>
    internal interface IBlockBarDisplayView : IDisplay
    {
    }
}
