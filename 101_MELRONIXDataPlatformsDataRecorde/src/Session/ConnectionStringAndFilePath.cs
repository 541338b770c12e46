/*
 * Pairs a session's connection string with its file path, which is empty for database sessions.
 */
using System.Diagnostics.CodeAnalysis;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Session;

[ExcludeFromCodeCoverage]
internal record ConnectionStringAndFilePath(string ConnectionString, string FilePath);
