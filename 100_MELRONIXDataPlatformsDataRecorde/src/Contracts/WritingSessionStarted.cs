/*
 * Message carrying the key of a writing session that has started.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts;

public class WritingSessionStarted(string sessionKey)
{
    public string SessionKey { get; } = sessionKey;
} 
