/*
 * COM-visible client that asks the host application to open property dialogs or the session
 * browser. Each method is a single direct proxy call over a lazily opened channel.
 */
namespace ZenteRix.Automation.Client.Services
{
    using System.Runtime.InteropServices;

    using Api;
    using Api.Models;

    using Interface;

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IDialogProviderServiceClient))]
    [Guid("BBA205D6-3A1F-4267-8494-7EEE472ECE2E")]
    [ProgId("ATLAS10.DialogProviderServiceClient")]
    public sealed class DialogProviderServiceClient :
        AutomationServiceClientNoCallbackBase<DialogProviderServiceClient, IDialogProviderService>,
        IDialogProviderServiceClient {
        #region Public Methods (3)

        /// <summary>
        /// displayId and parameterIdentifier are passed through unchecked; the server decides what
        /// happens when they do not match an open display.
        /// </summary>
        public void OpenDisplayParameterProperties(ObjectId displayId, string parameterIdentifier) {
            AutomationService.OpenDisplayParameterProperties(displayId, parameterIdentifier);
        }

        public void OpenDisplayProperties(ObjectId displayId) { AutomationService.OpenDisplayProperties(displayId); }

        public void OpenSessionBrowser() { AutomationService.OpenSessionBrowser(); }

        #endregion Public Methods
    }
}
