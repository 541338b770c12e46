namespace ATLAS
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The coclass interface of SessionEventsClass: its default interface ISessionEvents4, whose IID it carries,
    /// so that a cast of the COM object to it is a QueryInterface for ISessionEvents4.
    /// </summary>
    [ComImport, Guid("6E0C6914-85D6-4428-8079-8BBE491F499F"), CoClass(typeof(SessionEventsClass))]
    public interface SessionEvents : ISessionEvents4
    {
    }
}
