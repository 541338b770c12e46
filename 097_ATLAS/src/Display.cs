namespace ATLAS
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The coclass interface of DisplayClass: its default interface IDisplay2, whose IID it carries,
    /// so that a cast of the COM object to it is a QueryInterface for IDisplay2.
    /// </summary>
    [ComImport, Guid("B6A6EC27-3C96-43DD-8BD4-0C783F4D8EAD"), CoClass(typeof(DisplayClass))]
    public interface Display : IDisplay2
    {
    }
}
