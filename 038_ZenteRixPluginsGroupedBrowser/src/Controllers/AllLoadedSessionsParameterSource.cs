/*
 * Serves parameters and parameter groups pooled from every composite session container controller
 * the session service currently exposes, wrapping each parameter in a browser item.
 */
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.GroupedBrowser.Interfaces;
using ZenteRix.Plugins.GroupedBrowser.Models;
using SELNEVO.Core;

namespace ZenteRix.Plugins.GroupedBrowser.Controllers;

internal class AllLoadedSessionsParameterSource : IParameterSource
{
	private readonly ISessionService sessionService;

	public AllLoadedSessionsParameterSource(ISessionService sessionService)
	{
		this.sessionService = sessionService;
	}

	public IEnumerable<ParameterBrowserGroupItem> GetAllParameters()
	{
		// Flattens parameters across containers; DistinctBy keeps the first occurrence of each
		// identifier, so two containers sharing one yield a single item.
		return this.sessionService.CompositeSessionContainerControllers
			.SelectMany(x => x.Parameters)
			.DistinctBy(x => x.Identifier)
			.Select(x => new ParameterBrowserGroupItem(x));
	}

	public IEnumerable<IBrowserGroup> GetParameterGroups()
	{
		// Groups are not deduplicated, so a group present in two containers appears twice.
		return this.sessionService.CompositeSessionContainerControllers
			.SelectMany(c => c.ParameterGroups.Select(x => new ParameterBrowserGroup(x)));
	}

	public IEnumerable<ParameterBrowserGroupItem> GetParametersForGroup(string groupIdentifier)
	{
		return this.sessionService.CompositeSessionContainerControllers
			.SelectMany(x => x.GetParametersForGroup(groupIdentifier))
			.DistinctBy(x => x.Identifier)
			.Select(x => new ParameterBrowserGroupItem(x));
	}

	public bool ShouldRefresh(CompositeSessionKey sessionKey)
	{
		// Every session key gets true.
		return true;
	}

	public bool HasParameters(string groupIdentifier)
	{
		// Stops at the first container with a parameter in the group; false when there are no
		// containers.
		return this.sessionService.CompositeSessionContainerControllers.Any(x => x.GetParametersForGroup(groupIdentifier).Any());
	}
}
