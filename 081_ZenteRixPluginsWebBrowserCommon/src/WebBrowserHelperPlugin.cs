using System;
using System.Collections.Generic;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Plugins;

namespace ZenteRix.Plugins.WebBrowser.Common
{
	/// <summary>
	/// The "WebBrowserHelper" plug-in that Quick Access looks up by name for the user's web favourites: on
	/// initialisation it starts the favourites processor in the background and answers with its cached list.
	/// </summary>
	internal sealed class WebBrowserHelperPlugin : AtlasPluginBase, IFavourites
	{
		private const string PluginName = "WebBrowserHelper";
		private const string PluginDisplayName = "Web Browser Helper";
		private static readonly Guid PluginGuid = new Guid("DD693C3D-2063-44FC-97E2-185ECCA48A59");

		private readonly FavouritesProcessor favouritesProcessor;

		public WebBrowserHelperPlugin(ILogger logger, IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider)
			: base(pluginVersion, assemblyInfoProvider)
		{
			favouritesProcessor = new FavouritesProcessor(logger);
		}

		public override Guid Identifier => PluginGuid;

		public override string Name { get; protected set; } = PluginName;

		public override string DisplayName { get; protected set; } = PluginDisplayName;

		public override void Initialise()
		{
			favouritesProcessor.StartBackgroundProcessing();
		}

		public IList<FavoriteItem> GetCachedFavourites()
		{
			return favouritesProcessor.GetCachedFavourites();
		}
	}
}
