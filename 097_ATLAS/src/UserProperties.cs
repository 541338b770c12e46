namespace ATLAS
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The coclass interface of UserPropertiesClass: its default interface IUserProperties, whose IID it carries,
    /// so that a cast of the COM object to it is a QueryInterface for IUserProperties.
    /// </summary>
    [ComImport, Guid("3C250CD5-6CC9-11D2-9457-00004B48467E"), CoClass(typeof(UserPropertiesClass))]
    public interface UserProperties : IUserProperties
    {
    }
}
