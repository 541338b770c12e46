/*
 * Contract that derives a connection string and a file path from a session identifier.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Session
{
    internal interface IConnectionStringAndFilePathGenerator
    {
        ConnectionStringAndFilePath GenerateConnectionStringAndFilePath(string sessionIdentifier);
    }
}
