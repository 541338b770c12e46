using System;
using System.Runtime.InteropServices;

using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Client.Services.Interface
{
    /// <summary>
    /// Workbook service interface
    /// </summary>
	[ComVisible(true)]
	[Guid("242E59E1-C72D-4FE6-B2C6-2A853FBC4B3A")]
	public interface IWorkbookServiceClient
	{
        /// <summary>
        /// Resets the workbook.
        /// </summary>
        /// <param name="skipPromptToSave">Indicator value to true will skip prompt to save while reseting the workbook.</param>        
        void NewWorkbook(bool skipPromptToSave);

        /// <summary>
        /// Creates the set.
        /// </summary>
        /// <param name="name">The name of the set.</param>
        /// <returns>Returns the created set.</returns>
        Set CreateSet(string name);

        /// <summary>
        /// Gets the workbook.
        /// </summary>
        /// <returns>Returns the current workbook.</returns>
        Workbook GetWorkbook();

        /// <summary>
        /// Creates the display.
        /// </summary>
        /// <param name="type">The type of the display.</param>
        /// <param name="name">The name of the display.</param>
        /// <returns>Return the created display.</returns>
        Display CreateDisplay(string type, string name);

        /// <summary>
        /// Creates the page.
        /// </summary>
        /// <param name="title">The title of the page.</param>
        /// <returns>Returns the created page.</returns>
        Page CreatePage(string title);

        /// <summary>
        /// Loads the workbook.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        void LoadWorkbook(string filePath);

        /// <summary>
        /// Replaces the workbook.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        void ReplaceWorkbook(string filePath);

        /// <summary>
        /// Saves the workbook.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        void SaveWorkbook(string filePath);
       
        /// <summary>
        /// Associates the set to workbook.
        /// </summary>
        /// <param name="setId">The set identifier.</param>
        void AssociateSetToWorkbook(ObjectId setId);
              

        /// <summary>
        /// Gets the displays.
        /// </summary>
        /// <returns>Returns the displays in a workbook.</returns>
        Display[] GetDisplays();

        /// <summary>
        /// Gets the pages.
        /// </summary>
        /// <returns>Returns the pages in a workbook.</returns>
        Page[] GetPages();

        /// <summary>
        /// Gets the recorders.
        /// </summary>
        /// <returns>Returns the recorders in a workbook.</returns>
        Recorder[] GetRecorders();

        /// <summary>
        /// Gets the sets.
        /// </summary>
        /// <returns>Returns the sets in a workbook.</returns>
        Set[] GetSets();

        /// <summary>
        /// Gets the active page.
        /// </summary>
        /// <returns>Returns the active page in a workbook.</returns>
        Page GetActivePage();

        /// <summary>
        /// Gets the active display.
        /// </summary>
        /// <returns>Returns the active display in a workbook.</returns>
        Display GetActiveDisplay();
	}
}
