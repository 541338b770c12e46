/*
 * Declares one callback taking the IOtherProcess whose state changed.
 */
namespace ZenteRix.WatchdogHost.Services
{
    internal interface IWatchdogServiceHost
    {
        void OnOtherProcessStateChanged(IOtherProcess processInfo);
    }
}
