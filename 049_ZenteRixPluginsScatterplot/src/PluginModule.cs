/*
 * Autofac module, exported through MEF as IModule, that wires the scatterplot plugin's types into
 * the container. Plugin is exposed as IAtlasDisplayPlugin, and many services, factories and
 * managers are single instances shared by every display. ScatterplotViewModel is built by a
 * delegate that opens a child lifetime scope holding its logger, parameter-set provider and scene.
 * The delegate resolves the view model there and disposes the scope on return. Key input commands
 * are found by reflecting over this assembly.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Autofac;
using Autofac.Core;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.Controls;
using ZenteRix.Plugins.Controls.Interfaces;
using ZenteRix.Plugins.Scatterplot.Dialogs;
using ZenteRix.Plugins.Scatterplot.Graphics;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;
using ZenteRix.Plugins.Scatterplot.Scatterplot;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Data;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Plot;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Zoom;
using ZenteRix.Api.Core.Autofac;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Graphics.Renderer;
using ZenteRix.Plugins.Scatterplot.Scatterplot.ParameterBrowser;
using ZenteRix.Plugins.Scatterplot.Services;
using ZenteRix.Plugins.Scatterplot.Timeline;
using ZenteRix.Plugins.Scatterplot.ViewModels;
using ZenteRix.Plugins.Scatterplot.Views;

namespace ZenteRix.Plugins.Scatterplot
{
	/// <summary>
	/// The MEF export lets the host discover this module as an IModule.
	/// </summary>
	[Export(typeof(IModule))]
	public sealed class PluginModule : Module
	{
		protected override void Load(ContainerBuilder builder)
		{
			builder
				.RegisterType<Plugin>()
				.As<IAtlasDisplayPlugin>();

			builder.RegisterType<ScatterplotView>();
			// One display properties view model is shared, while the parameter properties view
			// model below is created on each resolve.
			builder.RegisterSingleInstance<ScatterplotDisplayPropertiesViewModel>();
			builder.RegisterType<ScatterplotParameterPropertiesViewModel>();

			// Each resolve builds a fresh child scope, so every ScatterplotViewModel gets a logger
			// named after its class and its own scene.
			builder.Register(c =>
			{
				using (var scope = c.Resolve<ILifetimeScope>().BeginLifetimeScope(lifetimeBuilder =>
				{
					// The logger and parameter-set provider are resolved from the outer context c,
					// not from the child scope being configured.
					var logger = c.Resolve<ILogger>(new NamedParameter("className", nameof(ScatterplotViewModel)));
					var parameterSetProvider = c.Resolve<IParameterSetProvider>();

					// ExternallyOwned stops the child scope from disposing these outer instances
					// when the using block disposes it.
					lifetimeBuilder.RegisterInstance(logger).ExternallyOwned();
					lifetimeBuilder.RegisterInstance(parameterSetProvider).ExternallyOwned();

					// Scene and view model are ExternallyOwned too, so disposing the scope after
					// return leaves the returned view model and its scene alive.
					lifetimeBuilder.RegisterType<ScatterplotScene>().As<IScatterplotScene>().ExternallyOwned();
					lifetimeBuilder.RegisterType<ScatterplotViewModel>().ExternallyOwned();
				}))
				{
					return scope.Resolve<ScatterplotViewModel>();
				}
			})
				.As<ScatterplotViewModel>();

			// This per-resolve scene registration serves resolves outside the view model delegate;
			// inside it, the child scope's own registration takes precedence.
			builder.RegisterType<ScatterplotScene>().As<IScatterplotScene>();
			builder.RegisterType<ScatterplotDataController>().As<IScatterplotDataController>();
			builder.RegisterType<ScatterplotDataControllerFactory>().As<IScatterplotDataControllerFactory>();

			builder.RegisterType<CachingSessionTimelineViewController>().As<ISessionTimelineViewController>();

			// From here on, SingleInstance gives one shared object for the container's lifetime.
			builder.RegisterType<AutoscaleAssistant>().As<IAutoscaleAssistant>().SingleInstance();
			builder.RegisterType<GraphicsItemFactory>().As<IGraphicsItemFactory>().SingleInstance();

			builder.RegisterType<DisplayOptionsToolbarManager>().As<IDisplayOptionsToolbarManager>().SingleInstance();
			builder.RegisterType<DisplayOptionsMenuManager>().As<IDisplayOptionsMenuManager>().SingleInstance();

			builder.RegisterType<ScatterplotDataSetControllerFactory>().As<IScatterplotDataSetControllerFactory>().SingleInstance();
			builder.RegisterType<ScatterplotRenderDetailsFactory>().As<IScatterplotRenderDetailsFactory>().SingleInstance();

			builder.RegisterType<ScatterplotDisplaySetManager>().As<IScatterplotDisplaySetManager>().SingleInstance();
			builder.RegisterType<ScatterplotDisplaySetFactory>().As<IScatterplotDisplaySetFactory>().SingleInstance();

			builder.RegisterType<ScatterplotDisplaySetProviderFactory>().As<IScatterplotDisplaySetProviderFactory>().SingleInstance();
			builder.RegisterType<ScatterplotDisplaySetViewModelFactory>().As<IScatterplotDisplaySetViewModelFactory>().SingleInstance();

			builder.RegisterType<ScatterplotSelectedParameterPresenterView>().As<IScatterplotSelectedParameterPresenterView>().SingleInstance();
			builder.RegisterType<ScatterplotSelectedParameterPresenterViewModel>().As<IScatterplotSelectedParameterPresenterViewModel>().SingleInstance();

			builder.RegisterType<GraphicsFactory>().As<IGraphicsFactory>().SingleInstance();

			RegisterKeyHandlingCommands(builder);

			builder.RegisterType<BestFitLineParameterSetDialog>();
			builder.RegisterType<BestFitLineParameterSetDialogViewModel>();

			// The same configuration service instance is injected into Plugin and
			// ScatterplotConfigurationViewModel.
			builder.RegisterSingleInstance<ScatterplotConfigurationService, IScatterplotConfigurationService >();
			builder.RegisterSingleInstance<ScatterplotPrintOptionsService, IScatterplotPrintOptionsService>();
			builder.RegisterType<ScatterplotPrintOptionsView>().SingleInstance();
			builder.RegisterType<ScatterplotPrintOptionsViewModel>().SingleInstance();
		}

		/// <summary>
		/// Registers every type in this assembly that implements IKeyInputCommandInfo as that
		/// interface, so resolving a collection of the interface yields one entry per command type
		/// and new commands need no change here.
		/// </summary>
		private static void RegisterKeyHandlingCommands(ContainerBuilder builder)
		{
			builder
				.RegisterTypes(
					typeof(PluginModule).Assembly.GetTypes().Where(t => t.GetInterfaces().Contains(typeof(IKeyInputCommandInfo))).ToArray())
				.As<IKeyInputCommandInfo>();
		}
	}
}
