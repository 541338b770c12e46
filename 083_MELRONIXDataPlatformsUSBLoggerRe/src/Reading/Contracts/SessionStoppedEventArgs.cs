/*
 * Carries the data source, session key, identifier and type that the reader raises when a file
 * read ends, whatever the outcome.
 */
namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Reading.Contracts;

public sealed class SessionStoppedEventArgs : EventArgs
{
    public SessionStoppedEventArgs(string dataSource, string sessionKey, string identifier, string type)
    {
        SessionKey = sessionKey;
        Identifier = identifier;
        Type = type;
        DataSource = dataSource;
    }

    public string SessionKey { get; }

    public string Identifier { get; }

    public string Type { get; }

    public string DataSource { get; }
}
