/*
 * Lists session keys as strings by querying the session manager with an empty item list and then,
 * for the identifier variant, filtering the results.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Matlab
{
    public static class SessionManager
    {
        public static string[] GetSessions(Domain.SessionManager sessionManager, string connectionString)
        {
            // The empty SessionDataItem list gives the search no item criteria.
            var availableSession = sessionManager.FindBySessionItems(new List<Domain.SessionDataItem>(), connectionString);

            var myArray = availableSession.Select(sessionDataItem => sessionDataItem.Key.ToString()).ToArray();

                         
            return myArray;
        }

        public static string[] GetSessionsByIdentifier(Domain.SessionManager sessionManager, string identifier, string connectionString)
        {
            var availableSession = sessionManager.FindBySessionItems(new List<Domain.SessionDataItem>(), connectionString);

            // Matching is exact and case-sensitive string equality on Identifier, applied after
            // all sessions are fetched.
            var myArray = availableSession.Where(sessionDataItem => sessionDataItem.Identifier == identifier).Select(sessionDataItem => sessionDataItem.Key.ToString()).ToArray();


            return myArray;
        }
    }
}
