/*
 * Event data carrying the Guid of a function document that was closed. The identifier is set once
 * in the constructor.
 */
namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    using System;

    public class FunctionDocumentClosedEventArgs : EventArgs
    {
        public FunctionDocumentClosedEventArgs(Guid instanceIdentifier)
        {
            this.InstanceIdentifier = instanceIdentifier;
        }

        public Guid InstanceIdentifier { get; private set; }
    }
}
