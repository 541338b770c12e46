/*
 * Carries the data source, session key, identifier, type and detail pairs that the reader raises
 * when it begins reading a file.
 */
namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Reading.Contracts;

public sealed class SessionStartedEventArgs : EventArgs
{
    public SessionStartedEventArgs(
        string dataSource,
        string sessionKey,
        string identifier,
        string type,
        Dictionary<string, string> sessionDetails)
    {
        DataSource = dataSource;
        SessionKey = sessionKey;
        Identifier = identifier;
        Type = type;
        SessionDetails = sessionDetails;
    }

    public string DataSource { get; }

    public string SessionKey { get; }

    public string Identifier { get; }

    public string Type { get; }

    /// <summary>
    /// The reader passes its writing config's own dictionary, so later edits to that config show
    /// through here.
    /// </summary>
    public Dictionary<string,string> SessionDetails { get; }
}
