/*
 * Exposes the time-base client to COM. The base class's cursor and time-base notifications become
 * COM events declared by the ITimeBaseCallbackServiceClient source interface.
 */
using System.Runtime.InteropServices;
using ZenteRix.Automation.Client.Services.Interface;

namespace ZenteRix.Automation.Client.Services
{
    [Guid("7432E5AD-57F6-47FD-B29F-8E1A9042929B")]
    [ProgId("ATLAS10.TimeBaseServiceClientVba")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(ITimeBaseServiceClient))]
    [ComSourceInterfaces(typeof(ITimeBaseCallbackServiceClient))]
    public sealed class TimeBaseServiceClientVba : TimeBaseServiceClientBase, ITimeBaseServiceClient
    {
        /// <summary>
        /// The delegates take double, so the long values from the base are widened implicitly, and
        /// values above 2^53, such as 9007199254740993, can lose precision.
        /// </summary>
        public delegate void OnCursorPointChangedDelegate(double point);

        public delegate void OnTimeBaseChangedDelegate(double startTime, double endTime);

        /* ---------------------------------------------------------------- */

        public event OnCursorPointChangedDelegate OnCursorPointChanged;
        
        public event OnTimeBaseChangedDelegate OnTimeBaseChanged;

        protected override void RaiseCursorPointChanged(long point)
        {
            // With the null-conditional invoke, a notification that has no subscribers does
            // nothing.
            OnCursorPointChanged?.Invoke(point);
        }

        protected override void RaiseTimeBaseChanged(long startTime, long endTime)
        {
            OnTimeBaseChanged?.Invoke(startTime, endTime);
        }
    }
}
