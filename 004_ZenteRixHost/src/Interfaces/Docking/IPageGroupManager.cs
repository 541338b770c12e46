using System;
using ZenteRix.Api.Model;

namespace ZenteRix.Host.Interfaces.Docking;

/// <summary>
/// Manages page groups in the docking layout, where only one group is the primary.
/// </summary>
internal interface IPageGroupManager
{
    /// <summary>
    /// True while some page group host still has no unique id.
    /// </summary>
    bool IsAnyPageGroupHostUnassigned { get; }
    bool PrimaryExists { get; }

    /// <summary>
    /// When addModel is false, only the view model is added.
    /// </summary>
    void AddViewModel(PageGroup pageGroup, bool addModel = true);

    /// <summary>
    ///     Setup the primary host
    /// </summary>
    /// <param name="pageGroup">The primary page group value (and the set of add-ins to host in the group)</param>
    void AddPrimary(PageGroup pageGroup, Action newTitleCallback);

    /// <summary>
    /// Gives the unassigned host this id and reports its title through the callback.
    /// </summary>
    void AssignMissingPageGroupUniqueId(Guid uniqueId, Action<string> pageGroupTitleCallback);

    /// <summary>
    ///     Clears out pages and pageviewmodel lists
    /// </summary>
    void Clear();

    /// <summary>
    /// Refreshes the docking manager back to the workbook layout.
    /// </summary>
    void Refresh();
}
