/*
 * Exports a SessionManager that is created on first read of the property and reused on every later
 * read by the same adapter.
 */
using ComponentModelExport = System.ComponentModel.Composition.ExportAttribute;
using IOC = PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain;
namespace PRIDETIX.SqlRace.Framework.Adapters
{
	internal class SessionManagerAdapter
	{
		/// <summary>
		/// Null until SessionManager is first read, then holds the cached instance.
		/// </summary>
		private SessionManager sessionManager;

		[ComponentModelExport]
		public SessionManager SessionManager { get { sessionManager = sessionManager ?? SessionManager.CreateSessionManager(); return sessionManager; } }
	}
}
