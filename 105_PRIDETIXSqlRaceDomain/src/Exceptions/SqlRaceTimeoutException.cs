/*
 * Exception that only wraps a message and an inner exception, adding no members.
 */
namespace PRIDETIX.SqlRace.Domain.Exceptions;

public class SqlRaceTimeoutException(string message, Exception innerException) : Exception(message, innerException)
{
}
