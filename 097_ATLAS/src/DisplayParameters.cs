namespace ATLAS
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The coclass interface of DisplayParametersClass: its default interface IDisplayParameters, whose IID it carries,
    /// so that a cast of the COM object to it is a QueryInterface for IDisplayParameters.
    /// </summary>
    [ComImport, Guid("3C250CD3-6CC9-11D2-9457-00004B48467E"), CoClass(typeof(DisplayParametersClass))]
    public interface DisplayParameters : IDisplayParameters
    {
    }
}
