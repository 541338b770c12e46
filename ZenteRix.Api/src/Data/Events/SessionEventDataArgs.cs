using System;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Data.Events
{
    /// <summary>
    /// A new event of a composite session.
    /// </summary>
    public sealed class SessionEventDataArgs : EventArgs
    {
        public SessionEventDataArgs(ICompositeSessionController compositeSessionController, SessionEventItem newEventItem)
        {
            this.compositeSessionController = compositeSessionController;
            NewEventItem = newEventItem;
        }

        // The field name is the one the automation server reads.
        public readonly ICompositeSessionController compositeSessionController;

        public SessionEventItem NewEventItem { get; }
    }
}
