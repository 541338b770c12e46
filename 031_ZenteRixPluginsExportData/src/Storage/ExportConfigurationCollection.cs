/*
 * Storage collection of export configurations: a change-notifying list of IExportConfiguration
 * items that adds no members of its own.
 */
using ZenteRix.Api;
using ZenteRix.Platform.Presentation.Wpf;
using ZenteRix.Plugins.ExportData.Interfaces;
using ZenteRix.Plugins.ExportData.Model;

namespace ZenteRix.Plugins.ExportData.Storage
{
    internal sealed class ExportConfigurationCollection : NotifyingCollection<IExportConfiguration>,
                                                          IExportConfigurationCollection
    {
    }
}
