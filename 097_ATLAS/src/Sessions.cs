namespace ATLAS
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The coclass interface of SessionsClass: its default interface ISessions, whose IID it carries,
    /// so that a cast of the COM object to it is a QueryInterface for ISessions.
    /// </summary>
    [ComImport, Guid("A64DB579-95EA-4E4A-B843-D5EFD15432C5"), CoClass(typeof(SessionsClass))]
    public interface Sessions : ISessions
    {
    }
}
