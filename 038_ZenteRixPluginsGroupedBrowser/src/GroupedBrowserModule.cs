/*
 * Autofac module, exported through MEF as IModule so a host can discover it, that maps the grouped
 * browser's controllers, filter service, view and view model to their interfaces. None of the
 * registrations sets a lifetime, so Autofac's default of instance per dependency applies and every
 * resolve creates a new object. Nothing is resolved here.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Autofac;
using Autofac.Core;
using ZenteRix.Plugins.GroupedBrowser.Controllers;
using ZenteRix.Plugins.GroupedBrowser.Interfaces;
using ZenteRix.Plugins.GroupedBrowser.Services;
using ZenteRix.Plugins.GroupedBrowser.ViewModels;
using ZenteRix.Plugins.GroupedBrowser.Views;

namespace ZenteRix.Plugins.GroupedBrowser
{
    [ExcludeFromCodeCoverage]
    [Export(typeof(IModule))]
    public sealed class GroupedBrowserModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<ConstantBrowserController>().As<IConstantBrowserController>();
            builder.RegisterType<GroupedBrowserAggregatorController>().As<IGroupedBrowserAggregatorController>();
            builder.RegisterType<ParameterBrowserController>().As<IParameterBrowserController>();
            builder.RegisterType<ProcessorBrowserController>().As<IProcessorBrowserController>();

            builder.RegisterType<BrowserGrouptemFilterService>().As<IBrowserGrouptemFilterService>();

            // The view is registered only as IGroupedBrowserToolView, so it must be resolved
            // through that interface.
            builder.RegisterType<ParameterBrowserView>().As<IGroupedBrowserToolView>();

            builder.RegisterType<ParameterBrowserViewModel>().As<IParameterBrowserViewModel>();
        }
    }
}
