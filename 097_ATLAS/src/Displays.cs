namespace ATLAS
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The coclass interface of DisplaysClass: its default interface IDisplays2, whose IID it carries,
    /// so that a cast of the COM object to it is a QueryInterface for IDisplays2.
    /// </summary>
    [ComImport, Guid("64BDB8FD-37BE-42B2-BF0C-FF0F38AE126F"), CoClass(typeof(DisplaysClass))]
    public interface Displays : IDisplays2
    {
    }
}
