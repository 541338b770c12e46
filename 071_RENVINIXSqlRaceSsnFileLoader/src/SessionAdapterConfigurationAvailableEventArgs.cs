/*
 * Event data carrying one settable File string for its event.
 */
namespace RENVINIX.SqlRace.SsnFileLoader
{
    internal sealed class SessionAdapterConfigurationAvailableEventArgs : EventArgs
    {
        public string File { get; set; }
    }
}
