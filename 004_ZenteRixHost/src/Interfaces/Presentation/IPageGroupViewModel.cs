using System;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.Menu;

namespace ZenteRix.Host.Interfaces.Presentation;

/// <summary>
/// A single docked page group.
/// </summary>
internal interface IPageGroupViewModel
{
    /// <summary>
    /// Becomes true once LoadComplete has been called.
    /// </summary>
    bool IsLoadComplete { get; }
    bool IsPrimary { get; set; }
    PageGroup PageGroup { get; }
    string Title { get; set; }

    Guid UniqueId { get; set; }

    /// <summary>
    /// Builds the context menu for this group.
    /// </summary>
    IContextMenuItemViewModel BuildContextMenu();
    bool DeviceHostExists();
    void SubscribeToMenuChange(IContextMenuItemViewModel pageGroupMenuItemViewModel);

    /// <summary>
    /// Indicates that any pages within this page group has finished loading.
    /// </summary>
    void LoadComplete(Guid uniqueId);
}
