/*
 * Contract for loading a live dashboard session into a composite session container. Only the
 * listed parameter identifiers are loaded, using the given load strategy. It also supplies context
 * menu items for the selected session.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces
{
	using System;
	using System.Collections.Generic;
	using Api.Data.Sessions;
	using Api.Presentation.Menu;

	internal interface ISessionLoader : IDisposable
	{
		Guid InstanceIdentifier { get; }

		string Name { get; }

		IList<IContextMenuItemViewModel> GetContextMenuItems(string selectedSessionKey);

		void Load(IDashboardLiveSession session, IList<string> parameterIdentifiersToLoad, SessionLoadStrategy sessionLoadStrategy, ICompositeSessionContainerController target);
	}
}
