namespace ATLAS
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The coclass interface of TimeBaseClass: its default interface ITimeBase2, whose IID it carries,
    /// so that a cast of the COM object to it is a QueryInterface for ITimeBase2. Its events come
    /// through ITimeBaseEventsSink_Event.
    /// </summary>
    [ComImport, Guid("2C9A1A2E-3CDD-4C30-A2CD-26EAA9D23133"), CoClass(typeof(TimeBaseClass))]
    public interface TimeBase : ITimeBase2, ITimeBaseEventsSink_Event
    {
    }
}
