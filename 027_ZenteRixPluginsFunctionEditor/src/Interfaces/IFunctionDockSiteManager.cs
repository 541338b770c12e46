/*
 * Holds the current dock site, activates documents by Guid and tool windows by identity, and
 * passes on document-closed events.
 */
using System;

namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    internal interface IFunctionDockSiteManager
    {
        event EventHandler<FunctionDocumentClosedEventArgs> FunctionDocumentClosed;

        IFunctionDockSite DockSite { get; set; }

        void ActivateDocument(Guid instanceIdentifier);

        void ActivateToolWindow(string identity);
    }
}
