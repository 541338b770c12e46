/*
 * Event data carrying one settable File string for its event.
 */
namespace RENVINIX.SqlRace.SsnFileLoader
{
    internal sealed class SessionAdapterConfigurationLoadedEventArgs : EventArgs
    {
        public string File { get; set; }
    }
}
