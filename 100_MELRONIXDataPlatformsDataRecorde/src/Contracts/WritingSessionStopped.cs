/*
 * Message carrying the key of a writing session that has stopped.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts;

public class WritingSessionStopped(string sessionKey)
{
    public string SessionKey { get; } = sessionKey;
}
