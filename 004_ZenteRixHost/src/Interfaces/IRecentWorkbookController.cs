using System.Collections.Generic;
using ZenteRix.Api.Model;

namespace ZenteRix.Host.Interfaces;

/// <summary>
/// This class is responsible for maintaining the recent workbook list
/// </summary>
internal interface IRecentWorkbookController
{
    /// <summary>
    /// Returns true only when a new entry was added.
    /// </summary>
    bool AddRecentWorkbookToConfig(Workbook workbook);

    /// <summary>
    /// Loads the cap setting, and must run before any entries are added.
    /// </summary>
    IList<RecentWorkbookItem> InitialiseRecentWorkbooks();
}
