namespace ATLAS
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The workbook as the application hands it out: its default interface IWorkbook2 and its
    /// events (IWorkbookEventsSink_Event). The application creates workbooks, so no class
    /// creates one here; the interface carries IWorkbook2's IID.
    /// </summary>
    [ComImport, Guid("7694D85B-9F24-4FC8-9A5C-679F0417364C")]
    public interface Workbook : IWorkbook2, IWorkbookEventsSink_Event
    {
    }
}
