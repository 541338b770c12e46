using System.ComponentModel.Composition;
using Autofac;
using Autofac.Core;
using ZenteRix.Api.Plugins;

namespace ZenteRix.Plugins.WebBrowser.Common
{
	/// <summary>
	/// Exported through MEF so the host loads it and registers the web browser helper plug-in.
	/// </summary>
	[Export(typeof(IModule))]
	public sealed class PluginModule : Module
	{
		protected override void Load(ContainerBuilder builder)
		{
			builder.RegisterType<WebBrowserHelperPlugin>().As<IAtlasPlugin>();
		}
	}
}
