/*
 * Opens the configuration editor dialog through the view service, handing it either the given
 * configuration or a new default one as the dialog parameter.
 */
using System;
using MA.Streaming.Abstraction;
using MA.Streaming.Core.Configs;
using ZenteRix.Api;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options;
using ZenteRix.Plugins.StreamApiRecorder.Properties;

namespace ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.StreamApiConfigurationEditor
{
    using ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options.Abstractions;

    internal class StreamApiConfigurationEditorService : IStreamApiConfigurationEditorService
    {

        private readonly IViewService viewService;

        public StreamApiConfigurationEditorService(IViewService viewService)
        {
            this.viewService = viewService;
        }

        public void OpenStreamApiConfigurationEditor(IStreamApiConfiguration streamApiConfiguration = null)
        {
            // With no configuration given, a default is built. It is named Stream Server, uses
            // topic-based creation and a local broker address, has no partition mappings and a
            // null domain, and gets a fresh Guid so it matches no stored entry. The remaining
            // arguments match those the editor view model's OK command passes.
            viewService.OpenDialogWindow(Resources.StreamApiConfigurationEditorViewName, new Parameter<IStreamApiConfiguration>(streamApiConfiguration ?? new StreamApiConfiguration(
                "Stream Server",
                Guid.NewGuid(),
                new StreamingApiConfiguration(
                    StreamCreationStrategy.TopicBased,
                    "localhost:9092",
                    Array.Empty<PartitionMapping>(),
                    13579,
                    true,
                    true,
                    false,
                    "",
                    false,
                    3,
                    1,
                    null))));
        }
    }
}
