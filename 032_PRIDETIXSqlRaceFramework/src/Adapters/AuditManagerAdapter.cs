/*
 * Exposes a session manager to MEF composition as the audit manager, creating it on the first read
 * of the property and reusing it afterwards.
 */
using System.ComponentModel.Composition;
using PRIDETIX.SqlRace.Domain;

namespace PRIDETIX.SqlRace.Framework.Adapters
{
    class AuditManagerAdapter
    {
        private SessionManager sessionManager;

        [Export]
        public IAuditManager AuditManager
        {
            get
            {
                sessionManager = sessionManager ?? SessionManager.CreateSessionManager();
                return sessionManager;
            }
        }
    }
}
