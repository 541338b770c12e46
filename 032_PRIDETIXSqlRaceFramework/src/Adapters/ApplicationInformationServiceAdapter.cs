/*
 * Publishes a session manager to MEF composition as the application information service, creating
 * it on the first read and reusing it afterwards.
 */
using System.ComponentModel.Composition;
using PRIDETIX.SqlRace.Domain;

namespace PRIDETIX.SqlRace.Framework.Adapters
{
    class ApplicationInformationServiceAdapter
    {
        private SessionManager sessionManager;

        [Export]
        public IApplicationInformationService ApplicationInformationService
        {
            get
            {
                sessionManager = sessionManager ?? SessionManager.CreateSessionManager();
                return sessionManager;
            }
        }
    }
}
