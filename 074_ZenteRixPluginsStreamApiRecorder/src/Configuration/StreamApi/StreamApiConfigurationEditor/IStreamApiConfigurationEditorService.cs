/*
 * Contract for opening the configuration editor, optionally on an existing configuration; callers
 * pass nothing or null when nothing is selected.
 */
using System.Windows;
using ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options.Abstractions;

namespace ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.StreamApiConfigurationEditor
{
    internal interface IStreamApiConfigurationEditorService
    {
        void OpenStreamApiConfigurationEditor(IStreamApiConfiguration streamApiConfiguration = null);
    }
}
