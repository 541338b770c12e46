/*
 * Parameter browser view-model contract: it has an instance GUID, takes or clears a selected
 * session, and raises an event when a parameter action is requested.
 */
using System;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.GroupedBrowser.Models;

namespace ZenteRix.Plugins.GroupedBrowser.Interfaces
{
	public interface IParameterBrowserViewModel
	{
		event EventHandler<BrowserGroupItemActionRequestedEventArgs> ParameterActionRequested;

		Guid InstanceIdentifier { get; }

		void ClearSelectedSession();
		void SetSelectedSession(ICompositeSessionController selectedSession);
	}
}
