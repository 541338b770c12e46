/*
 * Exposes the workbook service to COM through IWorkbookServiceClient and forwards each call
 * unchanged to the no-callback automation service. It covers creating displays, pages and sets,
 * reading the active and listed items, associating a set, and loading, creating, replacing or
 * saving the workbook. The class keeps no state of its own.
 */
using System.Runtime.InteropServices;
using ZenteRix.Automation.Api;
using ZenteRix.Automation.Api.Models;
using ZenteRix.Automation.Client.Services.Interface;

namespace ZenteRix.Automation.Client.Services
{
    /// <summary>
    /// With no generated class interface, late-bound callers reach only the members of the default
    /// interface named below.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IWorkbookServiceClient))]
    [ComVisible(true)]
    [Guid("4D6C8502-01C5-4B86-A0AC-6929422EF908")]
    [ProgId("ATLAS10.WorkbookServiceClient")]
    public sealed class WorkbookServiceClient : AutomationServiceClientNoCallbackBase<WorkbookServiceClient, IWorkbookService>, IWorkbookServiceClient
    {
        /// <summary>
        /// Every member calls AutomationService directly without the Call wrapper, so exceptions
        /// from the service reach the caller unhandled.
        /// </summary>
        public void AssociateSetToWorkbook(ObjectId setId)
        {
            AutomationService.AssociateSetToWorkbook(setId);
        }

        /* ---------------------------------------------------------------- */

        public Display CreateDisplay(string type, string name)
        {
            // The display type string is passed through with no check, and the Display that the
            // service returns is handed back as it is.
            return AutomationService.CreateDisplay(type, name);
        }
        
        /* ---------------------------------------------------------------- */

        public Page CreatePage(string title)
        {
            // Returns the created Page, so a caller can use it without a follow-up GetPages.
            return AutomationService.CreatePage(title);
        }

        /* ---------------------------------------------------------------- */

        public Set CreateSet(string name)
        {
            return AutomationService.CreateSet(name);
        }

        /* ---------------------------------------------------------------- */

        public Display GetActiveDisplay()
        {
            return AutomationService.GetActiveDisplay();
        }

        /* ---------------------------------------------------------------- */

        public Page GetActivePage()
        {
            return AutomationService.GetActivePage();
        }

        /* ---------------------------------------------------------------- */

        public Display[] GetDisplays()
        {
            // Nothing is cached, so each call makes a new service request and returns the array
            // the service produced.
            return AutomationService.GetDisplays();
        }

        /* ---------------------------------------------------------------- */

        public Page[] GetPages()
        {
            return AutomationService.GetPages();
        }

        /* ---------------------------------------------------------------- */

        public Recorder[] GetRecorders()
        {
            return AutomationService.GetRecorders();
        }

        /* ---------------------------------------------------------------- */

        public Set[] GetSets()
        {
            return AutomationService.GetSets();
        }

        /* ---------------------------------------------------------------- */

        public Workbook GetWorkbook()
        {
            return AutomationService.GetWorkbook();
        }

        /* ---------------------------------------------------------------- */

        public void LoadWorkbook(string filePath)
        {
            AutomationService.LoadWorkbook(filePath);
        }

        /* ---------------------------------------------------------------- */

        public void NewWorkbook(bool skipPromptToSave)
        {
            // skipPromptToSave is forwarded unchanged, and this client neither shows nor
            // suppresses any prompt itself.
            AutomationService.NewWorkbook(skipPromptToSave);
        }
        
        /* ---------------------------------------------------------------- */

        public void ReplaceWorkbook(string filePath)
        {
            // ReplaceWorkbook and LoadWorkbook both take only a path and forward it as given,
            // without checking here that the file exists.
            AutomationService.ReplaceWorkbook(filePath);
        }

        /* ---------------------------------------------------------------- */

        public void SaveWorkbook(string filePath)
        {
            AutomationService.SaveWorkbook(filePath);
        }
    }
}
