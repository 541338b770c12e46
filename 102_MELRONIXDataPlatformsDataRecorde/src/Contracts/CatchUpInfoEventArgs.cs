/*
 * Event data naming the data source and session key whose catch-up started or completed; both
 * values are set once.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Contracts;

internal class CatchUpInfoEventArgs : EventArgs
{
    public CatchUpInfoEventArgs(string dataSource, string sessionKey)
    {
        DataSource = dataSource;
        SessionKey = sessionKey;
    }

    public string DataSource { get; }
    public string SessionKey { get; }
}
