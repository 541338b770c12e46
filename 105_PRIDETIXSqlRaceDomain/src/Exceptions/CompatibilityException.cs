/*
 * Exception that carries a message and up to two version strings, with or without an inner
 * exception. Each constructor sets only the versions it is given, so Version1 and Version2 stay
 * null otherwise. Their private setters mean they cannot change after construction.
 */
namespace PRIDETIX.SqlRace.Domain.Exceptions;

public class CompatibilityException : Exception
{
    public CompatibilityException() { }

    public CompatibilityException(string message) : base(message) { }

    public CompatibilityException(string message, string version1) : base(message)
    { Version1 = version1; }

    public CompatibilityException(string message, string version1, string version2) : base(message)
    { Version1 = version1; Version2 = version2; }

    public CompatibilityException(string message, Exception inner) : base(message, inner) { }

    public CompatibilityException(string message, Exception inner, string version1) : base(message, inner)
    { Version1 = version1; }

    public CompatibilityException(string message, Exception inner, string version1, string version2) : base(message, inner)
    { Version1 = version1; Version2 = version2; }

    public string Version1 { get; private set; }

    public string Version2 { get; private set; }
}
