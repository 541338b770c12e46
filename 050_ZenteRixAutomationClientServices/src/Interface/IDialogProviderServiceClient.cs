/*
 * Declares a COM-visible contract for opening dialogs: the properties of a display, the properties
 * of one parameter on a display, and the session browser.
 */
using System.Runtime.InteropServices;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Client.Services.Interface
{
    [ComVisible(true)]
    [Guid("288F1F7C-BBFC-4D00-9282-10A6C49651DB")]
    public interface IDialogProviderServiceClient
    {
        void OpenDisplayParameterProperties(ObjectId displayId, string parameterIdentifier);

        void OpenDisplayProperties(ObjectId displayId);

        void OpenSessionBrowser();
    }
}
