/*
 * Declares a COM-visible, dispatch-only callback contract with one parameterless notification that
 * reports a triggered alarm.
 */
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Client.Services.Interface
{
    [ComVisible(true)]
    [Guid("23DE7B87-F4EE-4E30-84A3-6FF99B3519F8")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IAlarmsCallbackServiceClient
    {
        void OnAlarmTriggered();
    }
}
