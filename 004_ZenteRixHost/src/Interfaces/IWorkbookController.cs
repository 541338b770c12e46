/*
 * Contract for loading workbooks by name or from the command line, and for recording and
 * rebuilding the recent-workbooks list.
 */
using System;
using ZenteRix.Api.Model;

namespace ZenteRix.Host.Interfaces;

internal interface IWorkbookController
{
    void AddToRecentWorkbooks(Workbook workbook);

    void BuildRecentWorkbooks();
    bool LoadCommandLineWorkbook();
    bool LoadWorkbook(string fileName, Action<Workbook> completionCallback = null);
}
