/*
 * Wires the USB logger recorder into the host application. The MEF-exported Autofac module
 * registers each concrete type against the service type given beside it, including the plugin
 * itself. When the plugin is initialised, it registers the recorder type and its editor view and
 * view model under one shared Guid. That shared Guid is what ties the editor to the recorder. The
 * recorder's constructor dependencies are resolved from the registrations made in the module.
 */
using System.ComponentModel.Composition;
using ZenteRix.Api;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation.Recorders;
using ZenteRix.Api.Recorders;
using ZenteRix.Plugins.USBLoggerRecorder.Properties;
using Autofac;
using ZenteRix.Plugins.Recorders.Common.Helpers;
using ZenteRix.Api.Core.Autofac;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Abstraction;
using MELRONIX.DataPlatforms.USB.Logger.Recorder;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Abstraction;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Reading;
using System;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Core;

namespace ZenteRix.Plugins.USBLoggerRecorder
{
    /// <summary>
    /// A licensed plugin: PluginLicenceOption is handed to the licensed base class together with
    /// the version, assembly-info and licence services.
    /// </summary>
    internal sealed class Plugin : AtlasLicencedPluginBase, IAtlasRecorderPlugin
    {
        private const string PluginLicenceOption = "USB Logger Recorder";

        private readonly IRecordersService recordersService;
        private readonly IRecorderEditorService recorderEditorService;

        public Plugin(
            IPluginVersion pluginVersion,
            IAssemblyInfoProvider assemblyInfoProvider,
            ILicenceService licenceService,
            IRecordersService recordersService,
            IRecorderEditorService recorderEditorService) : base(pluginVersion, assemblyInfoProvider, licenceService, PluginLicenceOption)
        {
            this.recorderEditorService = recorderEditorService;
            this.recordersService = recordersService;
        }

        public override void Initialise()
        {
            base.Initialise();
            // The base initialisation runs first, then the recorder is registered under
            // UsbLoggerRecorder.UniqueGuid with a display name taken from resources.
            this.recordersService.Register<ZenteRix.Plugins.USBLoggerRecorder.Recorder.UsbLoggerRecorder>(ZenteRix.Plugins.USBLoggerRecorder.Recorder.UsbLoggerRecorder.UniqueGuid, Resources.RecorderName);
            // The view and view model are registered under the same Guid as the recorder, with the
            // label "USB", so the editor is paired with this recorder type.
            this.recorderEditorService.Register<ZenteRix.Plugins.USBLoggerRecorder.Recorder.UsbLoggerRecorderView, ZenteRix.Plugins.USBLoggerRecorder.Recorder.UsbLoggerRecorderViewModel>(ZenteRix.Plugins.USBLoggerRecorder.Recorder.UsbLoggerRecorder.UniqueGuid, "USB");
        }
    }

    /// <summary>
    /// The MEF Export lets the host discover this class as an Autofac IModule, and Load adds the
    /// registrations when the container is built.
    /// </summary>
    [Export(typeof(Autofac.Core.IModule))]
    public sealed class PluginModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);
            builder.RegisterType<Recorders.Common.Helpers.SecuILoggerToAtlasILogger, Recorders.Common.Helpers.ISecuLoggerToAtlasLogger>();
            builder.RegisterType<SqlRaceRecorderFactory, ISqlRaceRecorderFactory>();
            builder.RegisterType<ProcessingServiceBuilder, IProcessingServiceBuilder>();
            // ProgressUpdater is registered twice, once for each interface it serves:
            // IProgress<double> and IProgressUpdater.
            builder.RegisterType<ProgressUpdater, IProgress<double>>();
            builder.RegisterType<ProgressUpdater, IProgressUpdater>();
            builder.RegisterType<UsbLoggerRecorderFactory, IUsbLoggerRecorderFactory>();
            builder.RegisterType<Plugin, IAtlasRecorderPlugin>();
        }
    }
}
