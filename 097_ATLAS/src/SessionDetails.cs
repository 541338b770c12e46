namespace ATLAS
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The coclass interface of SessionDetailsClass: its default interface ISessionDetails, whose IID it carries,
    /// so that a cast of the COM object to it is a QueryInterface for ISessionDetails.
    /// </summary>
    [ComImport, Guid("3C250CCA-6CC9-11D2-9457-00004B48467E"), CoClass(typeof(SessionDetailsClass))]
    public interface SessionDetails : ISessionDetails
    {
    }
}
