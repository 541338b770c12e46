using System;
using ZenteRix.Api.Model;

namespace ZenteRix.Host.Interfaces;

/// <summary>
/// Creates the model objects the host needs.
/// </summary>
internal interface IHostModelController
{
    /// <summary>
    /// The new tool window belongs to a plugin and sits under the given parent.
    /// </summary>
    ToolWindow CreateToolWindow(Guid pluginIdentifier, string identity, string title, string parentIdentity);

    /// <summary>
    /// Creates a default workbook.  Only to be used during the instantiation of the core;
    /// once the core is instantiated, workbooks should be loaded from a .workbook file.
    /// </summary>
    Workbook CreateDefaultWorkbook();

    /// <summary>
    /// Creates a page out of a workbook identity.
    /// </summary>
    Page CreatePage(string workbookIdentity);
}
