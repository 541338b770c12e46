namespace ATLAS
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The coclass interface of LayersClass: its default interface ILayers, whose IID it carries,
    /// so that a cast of the COM object to it is a QueryInterface for ILayers.
    /// </summary>
    [ComImport, Guid("3C250CB6-6CC9-11D2-9457-00004B48467E"), CoClass(typeof(LayersClass))]
    public interface Layers : ILayers
    {
    }
}
