using System.Collections.Generic;

namespace ZenteRix.Api.Presentation.Toolbar
{
    /// <summary>
    /// A toolbar: its buttons and its place in the toolbar tray (band and index within the band).
    /// </summary>
    public interface IToolbarContainerViewModel
    {
        string Name { get; }

        int Band { get; set; }

        int BandIndex { get; set; }

        IList<IToolbarItemViewModel> Items { get; }
    }
}
