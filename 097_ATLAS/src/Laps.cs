namespace ATLAS
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The coclass interface of LapsClass: its default interface ILaps, whose IID it carries,
    /// so that a cast of the COM object to it is a QueryInterface for ILaps.
    /// </summary>
    [ComImport, Guid("3C250CC2-6CC9-11D2-9457-00004B48467E"), CoClass(typeof(LapsClass))]
    public interface Laps : ILaps
    {
    }
}
