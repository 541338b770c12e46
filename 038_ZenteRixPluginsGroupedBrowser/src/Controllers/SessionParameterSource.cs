/*
 * Wraps a composite session controller as the browser's parameter source, turning its parameter
 * groups and parameters into browser group and item models. Each query is a deferred LINQ
 * projection, so the controller is read again whenever a result is enumerated. ShouldRefresh
 * returns true only when the given key equals the controller's key and the controller is not
 * disposed.
 */
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.GroupedBrowser.Interfaces;
using ZenteRix.Plugins.GroupedBrowser.Models;
using SELNEVO.Core;

namespace ZenteRix.Plugins.GroupedBrowser.Controllers
{
	internal class SessionParameterSource : IParameterSource
	{
		private readonly ICompositeSessionController compositeSessionController;

		public SessionParameterSource(ICompositeSessionController compositeSessionController)
		{
			this.compositeSessionController = compositeSessionController;
		}

		public bool HasParameters(string groupIdentifier) => compositeSessionController.GetParametersForGroup(groupIdentifier).Any();

		public IEnumerable<IBrowserGroup> GetParameterGroups() => compositeSessionController.ParameterGroups.Select(pg => new ParameterBrowserGroup(pg));

		public IEnumerable<ParameterBrowserGroupItem> GetAllParameters() => compositeSessionController.Parameters.Select(p => new ParameterBrowserGroupItem(p));

		public IEnumerable<ParameterBrowserGroupItem> GetParametersForGroup(string groupIdentifier) => compositeSessionController.GetParametersForGroup(groupIdentifier).Select(p => new ParameterBrowserGroupItem(p));

		public bool ShouldRefresh(CompositeSessionKey sessionKey) => sessionKey == compositeSessionController.Key && !compositeSessionController.IsDisposed;
	}
}
