/*
 * Autofac module, exported through MEF as an IModule so the host can discover it, that wires the
 * function editor's plugin, windows, view models, controllers, factories and FDL language services
 * to their interfaces. Most registrations are SingleInstance, so every consumer in the container
 * shares one object. The plugin, SessionSelectorViewModel and the FDL helper services other than
 * LanguageFactory keep Autofac's default of a new instance per resolution. Key commands are found
 * by reflection over this assembly rather than listed by hand.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Autofac;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Plugins.FunctionEditor.Controllers;
using ZenteRix.Plugins.FunctionEditor.Docking;
using ZenteRix.Plugins.FunctionEditor.Factories;
using ZenteRix.Plugins.FunctionEditor.Interfaces;
using ZenteRix.Plugins.FunctionEditor.Languages.FDL;
using ZenteRix.Plugins.FunctionEditor.ViewModels;
using ZenteRix.Plugins.FunctionEditor.Views;

namespace ZenteRix.Plugins.FunctionEditor
{
    [ExcludeFromCodeCoverage]
    [Export(typeof(Autofac.Core.IModule))]
    public sealed class PluginModule : Module
    {
        /// <summary>
        /// Each interface here is registered once, apart from the scanned key commands, which all
        /// register as IKeyInputCommandInfo and so resolve together as a collection.
        /// </summary>
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<Plugin>().As<IAtlasFunctionEditorPlugin>();
            builder.RegisterType<FunctionDockSiteManager>().As<IFunctionDockSiteManager>().SingleInstance();
            // Each editor window and its view model are singletons, so every resolution returns
            // the same objects and their state lasts for the container's lifetime.
            builder.RegisterType<FunctionEditorViewModel>().As<IFunctionEditorViewModel>().SingleInstance();
            builder.RegisterType<ConstantEditorViewModel>().As<IConstantEditorViewModel>().SingleInstance();
            builder.RegisterType<FunctionEditorWindow>().As<IFunctionEditorWindow>().SingleInstance();
            builder.RegisterType<ConstantEditorWindow>().As<IConstantEditorWindow>().SingleInstance();
            builder.RegisterType<NameGenerator>().As<INameGenerator>().SingleInstance();
            builder.RegisterType<FunctionEditorController>().As<IFunctionEditorController>().SingleInstance();
            builder.RegisterType<FunctionDefinitionControllerFactory>().As<IFunctionDefinitionControllerFactory>().SingleInstance();
            builder.RegisterType<FdlFunctionDocumentViewModelFactory>().As<IFdlFunctionDocumentViewModelFactory>().SingleInstance();
            builder.RegisterType<FunctionValidatorFactory>().As<IFunctionValidatorFactory>().SingleInstance();
            builder.RegisterType<SyntaxEditorController>().As<ISyntaxEditorController>().SingleInstance();
            // Left at the default lifetime, so each consumer that resolves it gets its own session
            // selector.
            builder.RegisterType<SessionSelectorViewModel>().As<ISessionSelectorViewModel>();
            builder.RegisterType<FunctionBrowserView>().As<IFunctionBrowserView>().SingleInstance();
            builder.RegisterType<FunctionBrowserViewModel>().As<IFunctionBrowserViewModel>().SingleInstance();

            // Properties, parameters and build output each register a view and view model as a
            // pair of singletons, matching identities that Plugin registers with the view
            // registry.
            builder.RegisterType<FunctionDefinitionPropertiesView>().As<IFunctionDefinitionPropertiesView>().SingleInstance();
            builder.RegisterType<FunctionDefinitionPropertiesViewModel>().As<IFunctionDefinitionPropertiesViewModel>().SingleInstance();

            builder.RegisterType<FunctionParametersView>().As<IFunctionParametersView>().SingleInstance();
            builder.RegisterType<FunctionParametersViewModel>().As<IFunctionParametersViewModel>().SingleInstance();

            builder.RegisterType<FunctionBuildOutputView>().As<IFunctionBuildOutputView>().SingleInstance();
            builder.RegisterType<FunctionBuildOutputViewModel>().As<IFunctionBuildOutputViewModel>().SingleInstance();

            builder.RegisterType<ParameterBrowserToolViewModel>().As<IParameterBrowserToolViewModel>().SingleInstance();

            // These FDL helpers get a new instance per resolution, while the LanguageFactory among
            // them is shared.
            builder.RegisterType<FdlContextFactory>().As<IFdlContextFactory>();
            builder.RegisterType<FdlCompletionProvider>().As<IFdlCompletionProvider>();
            builder.RegisterType<LanguageFactory>().As<ILanguageFactory>().SingleInstance();
            builder.RegisterType<FdlParameterInfoProvider>().As<IFdlParameterInfoProvider>();
            builder.RegisterType<FdlIndentProvider>().As<IFdlIndentProvider>();
            builder.RegisterType<FdlTextFormatter>().As<IFdlTextFormatter>();

            // Register key commands found in this assembly.
            builder.RegisterTypes(
                typeof(PluginModule)
                    .Assembly
                    .GetTypes()
                    .Where(t => t.GetInterfaces().Contains(typeof(IKeyInputCommandInfo)))
                .ToArray())
            .As<IKeyInputCommandInfo>();
                    
        }
    }
}
