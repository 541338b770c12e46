using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Plugins.ConfigurationManagement.Interfaces
{
    /// <summary>
    /// The import/export window, opened by name through the view service.
    /// </summary>
    internal interface IImportExportWindow : IWindow
    {
    }
}
