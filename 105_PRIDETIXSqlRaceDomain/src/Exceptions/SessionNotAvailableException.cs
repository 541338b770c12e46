/*
 * Exception for error messages that report a session as unavailable, recognised by their text,
 * with the session key read from the message. IsErrorMessage tests a message. The constructors
 * that take an ErrorMessage then parse the key out of the same text, and leave SessionKey as Empty
 * when it cannot be found.
 */
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;

namespace PRIDETIX.SqlRace.Domain.Exceptions;

internal class SessionNotAvailableException : Exception
{
    private const string MessageStart = "Session";

    public const string ErrorToken = "#SESSION_NOT_AVAILABLE#";
    /// <summary>
    /// A message matches when it starts with "Session" and ends with any of these; for example
    /// "Session X is not active." matches.
    /// </summary>
    private static readonly string[] MessageEnds = { ErrorToken, "not an active session", "is not active." };

    public SessionNotAvailableException()
    { }

    public SessionNotAvailableException(ErrorMessage errorMessage)
        : base(errorMessage.Message)
    {
        SessionKey = ExtractSessionKey(errorMessage);
    }

    public SessionNotAvailableException(ErrorMessage errorMessage, Exception inner)
        : base(errorMessage.Message, inner)
    {
        SessionKey = ExtractSessionKey(errorMessage);
    }

    public SELNEVO.Core.SessionKey SessionKey { get; private set; } = SELNEVO.Core.SessionKey.Empty;

    internal static bool IsErrorMessage(ErrorMessage errorMessage)
    {
        var message = errorMessage.Message;
        var isSessionMessage = message.StartsWith(MessageStart, StringComparison.InvariantCulture);
        return isSessionMessage && MessageEnds.Any(m => message.EndsWith(m, StringComparison.InvariantCulture));
    }

    private static SELNEVO.Core.SessionKey ExtractSessionKey(ErrorMessage errorMessage)
    {
        var message = errorMessage.Message;
        if (!message.StartsWith(MessageStart, StringComparison.InvariantCulture)) return SELNEVO.Core.SessionKey.Empty;

        // Drops the leading word and any spaces after it. The key is the text up to the next
        // space, so a message with no space after the key gives Empty.
        message = message.Substring(MessageStart.Length).TrimStart();

        var spaceIndex = message.IndexOf(' ');
        if (spaceIndex < 0) return SELNEVO.Core.SessionKey.Empty;

        return SELNEVO.Core.SessionKey.Parse(message[..spaceIndex]);
    }
}
