namespace ATLAS
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The coclass interface of ApplicationClass: its default interface IATLAS8, whose IID it carries,
    /// so that a cast of the COM object to it is a QueryInterface for IATLAS8. Its events come
    /// through IATLASEventsSink_Event.
    /// </summary>
    [ComImport, Guid("6EABFFC0-2C38-4EC4-ACBE-192499F15CD1"), CoClass(typeof(ApplicationClass))]
    public interface Application : IATLAS8, IATLASEventsSink_Event
    {
    }
}
