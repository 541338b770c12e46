namespace ATLAS
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The coclass interface of OverlayLayersClass: its default interface IOverlayLayers, whose IID it carries,
    /// so that a cast of the COM object to it is a QueryInterface for IOverlayLayers.
    /// </summary>
    [ComImport, Guid("B992CADD-9EED-4369-94FC-A5C82A8A7C21"), CoClass(typeof(OverlayLayersClass))]
    public interface OverlayLayers : IOverlayLayers
    {
    }
}
