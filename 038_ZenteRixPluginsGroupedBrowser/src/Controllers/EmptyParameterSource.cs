/*
 * A parameter source that supplies nothing: no groups, no parameters for any group, and it never
 * asks for a refresh, whatever session key is given.
 */
using ZenteRix.Plugins.GroupedBrowser.Interfaces;
using ZenteRix.Plugins.GroupedBrowser.Models;
using SELNEVO.Core;

namespace ZenteRix.Plugins.GroupedBrowser.Controllers;

internal class EmptyParameterSource : IParameterSource
{
	public bool HasParameters(string groupIdentifier)
	{
		// Returns false for every group identifier.
		return false;
	}

	public IEnumerable<IBrowserGroup> GetParameterGroups()
	{
		return Enumerable.Empty<IBrowserGroup>();
	}

	public IEnumerable<ParameterBrowserGroupItem> GetAllParameters()
	{
		return Enumerable.Empty<ParameterBrowserGroupItem>();
	}

	public IEnumerable<ParameterBrowserGroupItem> GetParametersForGroup(string groupIdentifier)
	{
		return Enumerable.Empty<ParameterBrowserGroupItem>();
	}

	public bool ShouldRefresh(CompositeSessionKey sessionKey)
	{
		return false;
	}
}
