/*
 * Dock host that activates documents and tool windows by string identity and reports when a
 * function document is closed.
 */
using System;

namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    internal interface IFunctionDockSite
    {
        event EventHandler<FunctionDocumentClosedEventArgs> FunctionDocumentClosed;

        string ActiveDocumentIdentity { get; set; }

        void ActivateDocument(string identity);
        void ActivateToolWindow(string identity);
    }
}
