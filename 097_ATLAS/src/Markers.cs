namespace ATLAS
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The coclass interface of MarkersClass: its default interface IMarkers, whose IID it carries,
    /// so that a cast of the COM object to it is a QueryInterface for IMarkers.
    /// </summary>
    [ComImport, Guid("3C250CC6-6CC9-11D2-9457-00004B48467E"), CoClass(typeof(MarkersClass))]
    public interface Markers : IMarkers
    {
    }
}
