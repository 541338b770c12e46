/*
 * Wires the TCP/IP recorder plugin into the host. An MEF-exported Autofac module registers Plugin
 * as the IAtlasRecorderPlugin service. The constructor hands the licence option name to the
 * licensed base class. Initialise then registers the TCPListenerRecorder type and its editor view
 * and view model under the recorder's UniqueId.
 */
using Autofac;
using Autofac.Core;
using ZenteRix.Api;
using ZenteRix.Api.Core.Autofac;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation.Recorders;
using ZenteRix.Api.Recorders;
using ZenteRix.Plugins.TCPListenerRecorder.Properties;
using ZenteRix.Plugins.TCPListenerRecorder.Recorder;
using System.ComponentModel.Composition;


namespace ZenteRix.Plugins.TCPListenerRecorder
{

	[Export(typeof(IModule))]
	public sealed class PluginModule : Module
	{
		protected override void Load(ContainerBuilder builder)
		{
			builder.RegisterType<Plugin, IAtlasRecorderPlugin>();
		}
	}

	internal sealed class Plugin : AtlasLicencedPluginBase, IAtlasRecorderPlugin
	{
		/// <summary>
		/// Licence option name that the base class is given for this plugin.
		/// </summary>
		private const string PluginLicenseOption = "TCP/IP Recorder";
		private readonly IRecorderEditorService recorderEditorService;
		private readonly IRecordersService      recordersService;

		public Plugin(IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider, IRecordersService recordersService, IRecorderEditorService recorderEditorService, ILicenceService licenseService)
			: base(pluginVersion, assemblyInfoProvider, licenseService, PluginLicenseOption)
		{
			this.recordersService      = recordersService;
			this.recorderEditorService = recorderEditorService;
		}


		public override void Initialise()
		{
			// Runs the licensed base initialisation before the recorder and its editor are
			// registered.
			base.Initialise();

			this.recordersService.Register<TCPListenerRecorder.Recorder.TCPListenerRecorder>(TCPListenerRecorder.Recorder.TCPListenerRecorder.UniqueId, Resources.RecorderName);
			// Uses the same UniqueId as the recorder registration above, so the editor is bound to
			// that recorder, with "TCP" as its label.
			this.recorderEditorService.Register<TCPListenerRecorderView, TCPListenerRecorderViewModel>(TCPListenerRecorder.Recorder.TCPListenerRecorder.UniqueId, "TCP");
		}
	}
}
