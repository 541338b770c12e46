using ComponentModelExport = System.ComponentModel.Composition.ExportAttribute;
using IOC = PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
namespace PRIDETIX.SqlRace.Framework.Adapters
{
	/// <summary>
	/// Exports a session data service built lazily on first read, so no session manager is created
	/// until a consumer asks for one.
	/// </summary>
	internal class SessionDataServiceAdapter
	{
		private Domain.ISessionDataService sessionDataService;

		/// <summary>
		/// Controls the exporting/importing (depending if this part is a consumer or not) of <see cref="Domain.ISessionDataService"/> instances.
		/// </summary>
		/// <remarks>
		/// This parts imports data from a consumer perspective or exports data from a provider perspective.
		/// </remarks>
		[ComponentModelExport]
		public Domain.ISessionDataService SessionDataService
		{
			get
			{
				// Only the first read creates the service; later reads return the same instance,
				// though two threads reading at once could each create one.
				sessionDataService = sessionDataService ?? CreateSessionDataService();

				return sessionDataService;
			}
		}

		private Domain.ISessionDataService CreateSessionDataService()
		{
			return new Domain.SessionManagerTestabilityAdapter(Domain.SessionManager.CreateSessionManager());
		}
	}
}
