/*
 * Internal contract for supplying parameter groups and items to the browser, reporting whether a
 * group has parameters, and deciding whether a session key calls for a refresh;
 * SessionParameterSource implements it.
 */
using System.Collections.Generic;
using ZenteRix.Plugins.GroupedBrowser.Models;
using SELNEVO.Core;

namespace ZenteRix.Plugins.GroupedBrowser.Interfaces
{
	internal interface IParameterSource
	{
		bool HasParameters(string groupIdentifier);
		IEnumerable<IBrowserGroup> GetParameterGroups();
		IEnumerable<ParameterBrowserGroupItem> GetAllParameters();
		IEnumerable<ParameterBrowserGroupItem> GetParametersForGroup(string groupIdentifier);
		bool ShouldRefresh(CompositeSessionKey sessionKey);
	}
}
