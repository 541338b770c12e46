/*
 * Opens the server connection editor as a dialog through the view service. It uses
 * Resources.ServerConnectionEditorIdentity, the identity Plugin registers
 * ELBETIAServerConnectionEditorView under, and hands over the connection wrapped in a Parameter.
 */
using Autofac.Core;
using ZenteRix.Api;
using ZenteRix.Plugins.TelraVex.Interfaces;
using ZenteRix.Plugins.TelraVex.Properties;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Views;

namespace ZenteRix.Plugins.TelraVex.Recorder
{
    internal class ELBETIAConnectionEditorService : INASCARConnectionEditorService
    {
        private readonly IViewService viewService;

        public ELBETIAConnectionEditorService(IViewService viewService)
        {
            this.viewService = viewService;
        }

        /// <summary>
        /// When called with no argument, the dialog still receives a Parameter, but one that holds
        /// null.
        /// </summary>
        public void OpenElbetiaConnectionEditor(INASCARServerConnection elbetiaServerConnection = null)
        {
            viewService.OpenDialogWindow(Resources.ServerConnectionEditorIdentity,
                new Parameter<INASCARServerConnection>(elbetiaServerConnection));
        }
    }
}
