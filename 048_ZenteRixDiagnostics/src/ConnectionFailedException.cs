/*
 * Exception type with the three usual constructors: no arguments, a message, or a message with an
 * inner exception.
 */
namespace ZenteRix.Diagnostics;

public class ConnectionFailedException : Exception
{
    public ConnectionFailedException()
    {
    }

    public ConnectionFailedException(string message)
        : base(message)
    {
    }

    public ConnectionFailedException(string message, Exception inner)
        : base(message, inner)
    {
    }
}
