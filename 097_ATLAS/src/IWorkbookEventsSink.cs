namespace ATLAS
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The workbook's outgoing (source) interface, found on its connection point by this IID
    /// (IWorkbookEventsSink_EventProvider.Init). Its methods are not in the tree: the sink helper
    /// implements none, so none are declared.
    /// </summary>
    [ComImport, Guid("9AE2B355-13DA-4E47-BFE9-E93829872C98"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface IWorkbookEventsSink
    {
    }
}
