namespace ATLAS
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The coclass interface of SessionConstantsClass: its default interface ISessionConstants, whose IID it carries,
    /// so that a cast of the COM object to it is a QueryInterface for ISessionConstants.
    /// </summary>
    [ComImport, Guid("DE8C9116-7ABD-4D9B-92F5-CE7EF94C9699"), CoClass(typeof(SessionConstantsClass))]
    public interface SessionConstants : ISessionConstants
    {
    }
}
