using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Client.Services.Interface
{
    /// <summary>
    /// TimeBase callback service interface.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("39D6E52C-0194-452F-A3DE-2B15CF7746C4")]
    public interface ITimeBaseCallbackServiceClient
    {

        /// <summary>
        /// Called when timebase is changed.
        /// </summary>
        /// <param name="startTime">Start of new timebase.</param>
        /// <param name="endTime">End of new timebase.</param>
        void OnTimeBaseChanged(double startTime, double endTime);

        /// <summary>
        /// Called when cursor point on the timebase is changed.
        /// </summary>
        /// <param name="point">Cursor point on timebase</param>
        void OnCursorPointChanged(double point);
    }
}
