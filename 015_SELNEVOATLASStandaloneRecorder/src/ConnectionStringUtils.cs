/*
 * Works out which database engine a connection identifier targets from a "dbengine=" segment, then
 * turns the identifier into a connection string. SQLite identifiers pass through unchanged.
 * Anything else is treated as SQL Server, and a "server\catalog" identifier is split into server
 * and catalog.
 */
using System.Text.RegularExpressions;

namespace SELNEVO.ATLAS.StandaloneRecorder
{
    enum DbEngine
    {
        None = 0,
        SQLServer,
        SqLite
    }

    class ConnectionStringUtils
    {
        /// <summary>
        /// Matches a segment made of optional spaces, "dbengine", optional spaces and "=", then
        /// captures the rest of the segment as the value, ignoring case.
        /// </summary>
        static readonly Regex DbEngineRegex = new Regex(@"^ *dbengine *=([^;]*).*$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        public static DbEngine GetDbEngine(string connectionString)
        {
            string value = string.Empty;

            // Only the first matching segment counts, because of the break; for example
            // "dbengine=SQLite;Data Source=x.db" gives "sqlite".
            foreach (string segment in connectionString.Split(';'))
            {
                Match match = DbEngineRegex.Match(segment);
                if (match.Success)
                {
                    value = match.Groups[1].Value.Trim().ToLower();
                    break;
                }
            }
            if (value == "sqlite")
            {
                return DbEngine.SqLite;
            }
            // A missing key, an empty value or any other value all give SQLServer, so None is
            // never returned.
            return DbEngine.SQLServer;
        }

        public static string BuildDatabaseConnectionString(string connectionIdentifier)
        {
            DbEngine dbEngine = GetDbEngine(connectionIdentifier);
            switch (dbEngine)
            {
                case DbEngine.SqLite:
                    return connectionIdentifier;
                case DbEngine.SQLServer:
                    // The split is at the last backslash, so "HOST\SQLEXPRESS\Race" gives
                    // server=HOST\SQLEXPRESS and Initial Catalog=Race; with no backslash the
                    // result is empty.
                    int backslashIndex = connectionIdentifier.LastIndexOf('\\');
                    if (backslashIndex != -1)
                    {
                        return $"server={connectionIdentifier.Substring(0, backslashIndex)};Initial Catalog={connectionIdentifier.Substring(backslashIndex + 1)};Trusted_Connection=True;";
                    }
                    return string.Empty;
                default:
                    return string.Empty;
            }
        }
    }
}
