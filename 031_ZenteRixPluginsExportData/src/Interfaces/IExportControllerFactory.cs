/*
 * Builds IExportController instances through a single parameterless Create method.
 */
namespace ZenteRix.Plugins.ExportData.Interfaces
{
    internal interface IExportControllerFactory
    {
        IExportController Create();
    }
}
