/*
 * Command that opens the export-data window, or brings it forward if it is already open, through
 * the view service, using the window key from resources. It is always enabled, whatever the
 * parameter.
 */
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.ExportData.Properties;

namespace ZenteRix.Plugins.ExportData.Commands
{
    internal class ShowDataExportCommand: CommandBase
    {
        private readonly IViewService viewService;

        public ShowDataExportCommand(IViewService viewService)
        {
            this.viewService = viewService;
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            viewService.OpenOrActivateWindow(Resources.ExportDataWindow);
        }
    }
}
