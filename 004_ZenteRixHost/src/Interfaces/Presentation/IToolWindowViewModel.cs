/*
 * Scoped view model for a tool window: its content, dock position, width and whether the user
 * closed it.
 */
using ZenteRix.Api;
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Host.Interfaces.Presentation;

internal interface IToolWindowViewModel : IScopedActiveViewModel
{
    bool ClosedByUser { get; }

    object Content { get; set; }

    Position DockPosition { get; set; }

    int Width { get; set; }
}
