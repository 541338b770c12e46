namespace ATLAS
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The coclass interface of DisplayLayersClass: its default interface IDisplayLayers, whose IID it carries,
    /// so that a cast of the COM object to it is a QueryInterface for IDisplayLayers.
    /// </summary>
    [ComImport, Guid("3C250CD1-6CC9-11D2-9457-00004B48467E"), CoClass(typeof(DisplayLayersClass))]
    public interface DisplayLayers : IDisplayLayers
    {
    }
}
