namespace ATLAS
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The coclass interface of SessionClass: its default interface ISession12, whose IID it carries,
    /// so that a cast of the COM object to it is a QueryInterface for ISession12.
    /// </summary>
    [ComImport, Guid("72A8EBDC-5040-4970-98E2-C95A4CB3D16E"), CoClass(typeof(SessionClass))]
    public interface Session : ISession12
    {
    }
}
