/*
 * Builds the starting workbook model and the page and tool window models placed in it.
 * CreateDefaultWorkbook gets a workbook from the workbook service, then uses CreatePage to add one
 * selected page titled with the default page title followed by " 1", and adds one empty composite
 * session container model. CreatePage and CreateToolWindow only construct and fill models and add
 * them to no workbook.
 */
using System;
using ZenteRix.Api;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Host.Interfaces;
using ZenteRix.Host.Properties;

namespace ZenteRix.Host.Controllers
{
    internal sealed class HostModelController : IHostModelController
    {
        private readonly IWorkbookService workbookService;
        private readonly IModelController modelController;
        
        public HostModelController(IWorkbookService workbookService, IModelController modelController)
        {
            this.workbookService = workbookService;
            this.modelController = modelController;
        }
        
        public Workbook CreateDefaultWorkbook()
        {
            var defaultWorkbook = workbookService.CreateDefaultWorkbook();

            var defaultPage = CreatePage(defaultWorkbook.Identity);
            defaultPage.Title = $"{Resources.DefaultPageTitle} 1";
            defaultPage.IsSelected = true;

            defaultWorkbook.Pages.Add(defaultPage);

            defaultWorkbook.CompositeSessionContainerModels.Add(new CompositeSessionContainerModel());

            return defaultWorkbook;
        }
        
        public Page CreatePage(string workbookIdentity)
        {
            var page = new Page();
            // The identity is the default page title followed by a new GUID in "N" format (32 hex
            // digits, no hyphens), so each call gives a distinct identity even though titles
            // repeat.
            page.Identity = $"{Resources.DefaultPageTitle}{Guid.NewGuid().ToString("N")}";
            page.ParentIdentity = workbookIdentity;

            return page;
        }

        public ToolWindow CreateToolWindow(Guid pluginIdentifier, string identity, string title, string parentIdentity)
        {
            var toolWindow = new ToolWindow { PluginIdentifier = pluginIdentifier };
            toolWindow.ParentIdentity = parentIdentity;
            toolWindow.Identity = identity;
            toolWindow.Title = title;

            return toolWindow;
        }
    }
}
